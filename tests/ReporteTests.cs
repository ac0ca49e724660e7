/*
 * Checks, without the database, how GenCFDI reports unsupported operations, the number-to-words
 * conversion in NumerosEnLetras, and how iTrasla parses transfer keys. The class has no Collection
 * attribute, so it does not use the database fixture.
 */
using System;
using talnoza.genCFDI33;
using Xunit;

namespace tests
{
    /// <summary>
    /// Reporte de errores y utilerías que usa el resto del código (no necesitan la base de datos).
    /// </summary>
    public class ReporteTests
    {
        [Fact]
        public void CapturarEditarYCfdiCreditoNoEstanSoportados()
        {
            // Each action runs on a new GenCFDI, so an error left by one cannot affect the next.
            var acciones = new Action<GenCFDI>[]
            {
                g => Assert.Null(g.Capturar()),
                g => Assert.Null(g.Editar(new InfoPago())),
                g => g.CfdiCredito(2)
            };
            foreach (var accion in acciones)
            {
                GenCFDI gen = new GenCFDI();
                accion(gen);
                Assert.True(gen.IsError);
                Assert.True(gen.GetIsError());
                // LastError keeps the exception, and both the property and GetMsgLastError expose
                // its state and message.
                Assert.IsType<NotSupportedException>(gen.LastError);
                Assert.Equal(gen.LastError.Message, gen.GetMsgLastError());
            }
        }

        [Theory]
        [InlineData(0, "CERO")]
        [InlineData(17, "DIECISIETE")]
        [InlineData(20, "VEINTE")]
        [InlineData(24, "VEINTICUATRO")]
        [InlineData(45, "CUARENTA Y CINCO")]
        [InlineData(100, "CIEN")]
        [InlineData(115, "CIENTO QUINCE")]
        [InlineData(200, "DOSCIENTOS")]
        [InlineData(555, "QUINIENTOS CINCUENTA Y CINCO")]
        [InlineData(707, "SETECIENTOS SIETE")]
        [InlineData(1000, "MIL")]
        [InlineData(1100, "MIL CIEN")]
        [InlineData(5000, "CINCO MIL")]
        [InlineData(100000, "CIEN MIL")]
        [InlineData(345678, "TRESCIENTOS CUARENTA Y CINCO MIL SEISCIENTOS SETENTA Y OCHO")]
        [InlineData(2500000, "DOS MILLONES QUINIENTOS MIL")]
        public void ParteEnteraEnLetras(int importe, string letras)
        {
            Assert.Equal(letras, NumerosEnLetras.ParteEntera((decimal)importe));
            // Los centavos no cambian la parte entera
            Assert.Equal(letras, NumerosEnLetras.ParteEntera(importe + 0.99m));
        }

        [Fact]
        public void ParteDecimalYTextoNoNumerico()
        {
            Assert.Equal("30/100", NumerosEnLetras.ParteDecimal(1250.30m));
            Assert.Equal("05/100", NumerosEnLetras.ParteDecimal(7.05m));
            Assert.Equal("00/100", NumerosEnLetras.ParteDecimal(7m));
            // The double overload gives the same two-digit cents: 1146.29 becomes 29/100.
            Assert.Equal("29/100", NumerosEnLetras.ParteDecimal(1146.29d));
            // Text that is not a number yields an empty string.
            Assert.Equal("", NumerosEnLetras.ParteEntera("mil"));
            // Un importe negativo se escribe sin signo
            Assert.Equal("DOCE", NumerosEnLetras.ParteEntera(-12.50m));
        }

        [Fact]
        public void AnalizaClaveDeTraslado()
        {
            var t = new iTrasla();
            t.analizaClave("IVA|0.16");
            Assert.Equal(iTrasla.tipoiTrasla.iva, t.Tipo);
            Assert.Equal(0.16m, t.Tasa);
            t.analizaClave("IEPS|0.08");
            Assert.Equal(iTrasla.tipoiTrasla.ieps, t.Tipo);
            Assert.Equal(0.08m, t.Tasa);
            // Un prefijo desconocido (o en minúsculas) deja los valores como estaban
            t.analizaClave("ISR|0.10");
            t.analizaClave("iva|0.16");
            Assert.Equal(iTrasla.tipoiTrasla.ieps, t.Tipo);
            Assert.Equal(0.08m, t.Tasa);
        }
    }
}
