/*
 * Tests the GenCFDI database connection and its single queries. They cover connecting by qualified
 * connection name, taking the host's access through SetAccess, counting applied payments and
 * reading an item's tax rate. They also cover resetting a receivable through Correcciones and
 * refusing a second CFDI for a global invoice or a credit note. Results are read back from the
 * database with Entorno.Valor, after Entorno.Recargar reloads it for each test.
 */
using System;
using System.IO;
using System.Linq;
using MySqlConnector;
using talnoza.genCFDI33;
using Xunit;

namespace tests
{
    /// <summary>
    /// Conexión a la base de datos, consultas sueltas y correcciones.
    /// </summary>
    [Collection("bd")]
    public class ConexionTests
    {
        public ConexionTests() { Entorno.Recargar(); }

        [Fact]
        public void ConectarDataBasePorNombre()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.ConectarDataBase();
            Assert.False(gen.IsError, gen.GetMsgLastError());

            // The same instance that just connected must report an error on the next connect with
            // an unknown name.
            gen.CnnQName = "desconocida";
            gen.ConectarDataBase();
            Assert.True(gen.IsError);
            Assert.Equal("El nombre cualificado de conexión no existe", gen.GetMsgLastError());
        }

        [Fact]
        public void SetAccessConElAccesoDelAnfitrion()
        {
            // Sin conexión previa: las consultas sólo pueden funcionar por el acceso recibido
            Utils.AccessData = null;
            Utils.QueryData = null;
            GenCFDI gen = Entorno.Nuevo();
            // The access is taken by the name "demo", the same name that ResetAbonos receives
            // below.
            gen.SetAccess(talnoza.Connections.Manager.Storage.NewAccess("demo"));
            Assert.False(gen.IsError, gen.GetMsgLastError());
            // Item 11, not exempt, with tax 0 gives 1, as in the tax-rate test below.
            Assert.Equal(1m, gen.GetpTasaimp(11, 0));
        }

        [Fact]
        public void ExistMovApplyCuentaLosAbonosAplicados()
        {
            GenCFDI gen = Entorno.Nuevo();
            // Receivable 4 has two applied payments and receivable 2 none; a count of zero is a
            // normal result and leaves IsError false.
            Assert.Equal(2, gen.ExistMovApply(4));
            Assert.Equal(0, gen.ExistMovApply(2));
            Assert.False(gen.IsError, gen.GetMsgLastError());
        }

        [Fact]
        public void GetpTasaimpSegunExentoYTasaDeLaPartida()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.ConectarDataBase();
            Assert.Equal(0m, gen.GetpTasaimp(13, 0));    // exento
            Assert.Equal(1m, gen.GetpTasaimp(11, 0));    // no exento, sin impuesto
            Assert.Equal(0m, gen.GetpTasaimp(11, 16));   // no exento, con impuesto
            Assert.Equal(-1m, gen.GetpTasaimp(999, 0));  // partida inexistente
        }

        [Fact]
        public void ResetAbonosRegresaElSaldoYBorraLosAbonos()
        {
            // Entorno.Valor returns text, so the balance is parsed with the invariant culture.
            Assert.Equal(1000m, decimal.Parse(Entorno.Valor("SELECT XAplicar FROM dcxc WHERE Sys_PK = @p", 4), System.Globalization.CultureInfo.InvariantCulture));
            string r = null;
            // Success is the text "Exito"; message boxes are closed, and none is expected on
            // success.
            var textos = Dialogos.Responder(() => r = new Correcciones().ResetAbonos(4, "demo"), Dialogos.Cerrar);
            Assert.Empty(textos);
            Assert.Equal("Exito", r);
            // 1000.00 pendiente + 1000.00 + 900.00 aplicados
            Assert.Equal(2900m, decimal.Parse(Entorno.Valor("SELECT XAplicar FROM dcxc WHERE Sys_PK = @p", 4), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("0", Entorno.Valor("SELECT COUNT(*) FROM AplCxC WHERE AplicadoA = @p", 4));
            // Los abonos de otras cuentas no se tocan
            Assert.Equal("2", Entorno.Valor("SELECT COUNT(*) FROM AplCxC WHERE AplicadoA = @p", 8));
            // La cuenta de la venta 2 no tiene abonos: la suma falla, se deshace y se informa
            textos = Dialogos.Responder(() => r = new Correcciones().ResetAbonos(2, "demo"), Dialogos.Cerrar);
            Assert.NotEqual("Exito", r);
            // On failure the returned text is also the only message shown.
            Assert.Equal(new[] { r }, textos);
        }

        [Fact]
        public void SegundoTimbradoDeGlobalYNotaDeCreditoSeRechaza()
        {
            GenCFDI gen = Entorno.Nuevo();
            // The first call creates the CFDI of sale 10 and the second is refused; the counts
            // below prove that only one cfdi row exists for sale 10 and one for sale 5.
            gen.GenFacturaGlobal(10);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            gen.GenFacturaGlobal(10);
            Assert.True(gen.IsError);
            Assert.Equal("Este documento ya cuenta con CFDI.", gen.GetMsgLastError());

            gen.GenNotaDeCredito(5);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            gen.GenNotaDeCredito(5);
            Assert.True(gen.IsError);
            Assert.Equal("Este documento ya cuenta con CFDI.", gen.GetMsgLastError());
            Assert.Equal("1", Entorno.Valor("SELECT COUNT(*) FROM cfdi WHERE uf_IVenta = @p", 10));
            Assert.Equal("1", Entorno.Valor("SELECT COUNT(*) FROM cfdi WHERE uf_IVenta = @p", 5));
        }
    }
}
