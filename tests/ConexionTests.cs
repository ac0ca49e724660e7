using System;
using System.IO;
using System.Linq;
using MySqlConnector;
using talnoza.genCFDI33;
using Xunit;

namespace tests
{
    /// <summary>
    /// Conexión a la base de datos, consultas sueltas y correcciones (issue 2).
    /// </summary>
    [Collection("bd")]
    public class ConexionTests
    {
        public ConexionTests() { Entorno.Recargar(); }

        /// <summary>
        /// Consulta directa a la base de demostración, con la cadena de connections.ini.
        /// </summary>
        internal static object Escalar(string sql, object pk = null)
        {
            string cadena = File.ReadAllLines(Path.Combine(Entorno.Base, "connections.ini"))
                .Select(l => l.Trim()).First(l => l.StartsWith("connection=")).Substring("connection=".Length);
            using (var cnn = new MySqlConnection(cadena))
            using (var cmd = new MySqlCommand(sql, cnn))
            {
                cnn.Open();
                cmd.Parameters.AddWithValue("@pk", pk);
                return cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void ConectarDataBasePorNombre()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.ConectarDataBase();
            Assert.False(gen.IsError, gen.GetMsgLastError());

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
            gen.SetAccess(talnoza.Connections.Manager.Storage.NewAccess("demo"));
            Assert.False(gen.IsError, gen.GetMsgLastError());
            Assert.Equal(1m, gen.GetpTasaimp(11, 0));
        }

        [Fact]
        public void ExistMovApplyCuentaLosAbonosAplicados()
        {
            GenCFDI gen = Entorno.Nuevo();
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
            Assert.Equal(1000m, Escalar("SELECT XAplicar FROM dcxc WHERE Sys_PK = @pk", 4));
            string r = null;
            var textos = Dialogos.Responder(() => r = new Correcciones().ResetAbonos(4, "demo"), Dialogos.Cerrar);
            Assert.Empty(textos);
            Assert.Equal("Exito", r);
            // 1000.00 pendiente + 1000.00 + 900.00 aplicados
            Assert.Equal(2900m, Escalar("SELECT XAplicar FROM dcxc WHERE Sys_PK = @pk", 4));
            Assert.Equal(0L, Escalar("SELECT COUNT(*) FROM AplCxC WHERE AplicadoA = @pk", 4));
            // Los abonos de otras cuentas no se tocan
            Assert.Equal(2L, Escalar("SELECT COUNT(*) FROM AplCxC WHERE AplicadoA = @pk", 8));
        }

        [Fact]
        public void SegundoTimbradoDeGlobalYNotaDeCreditoSeRechaza()
        {
            GenCFDI gen = Entorno.Nuevo();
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
            Assert.Equal(1L, Escalar("SELECT COUNT(*) FROM cfdi WHERE uf_IVenta = @pk", 10));
            Assert.Equal(1L, Escalar("SELECT COUNT(*) FROM cfdi WHERE uf_IVenta = @pk", 5));
        }
    }
}
