/*
 * Tests downloading, printing and exporting stamped CFDIs, and starting the companion programs.
 * Most tests stamp sale 1 through Timbrada and download it into PathCfdiExplorer. The file is then
 * compared with the copy in TIMBRADO33_DIR and with the seal columns of its cfdi row. Printing and
 * the companion programs are checked through the log lines that ApoyoVentas.Bitacora and
 * EsperarLinea read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using talnoza.genCFDI33;
using Xunit;

namespace tests
{
    /// <summary>
    /// Descarga, impresión y exportación de los CFDI y programas acompañantes.
    /// </summary>
    [Collection("bd")]
    public class DescargaTests
    {
        /// <summary>
        /// The database is reloaded for each test, in the same "bd" collection as the other test
        /// classes.
        /// </summary>
        public DescargaTests() { Entorno.Recargar(); }

        /// <summary>
        /// Timbra la venta de contado 1 y regresa el GenCFDI con su UUID.
        /// </summary>
        private static GenCFDI Timbrada()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.GetDoctoVenta(1);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            return gen;
        }

        /// <summary>
        /// El archivo descargado es el CFDI timbrado y sus sellos quedan en el renglón del cfdi.
        /// </summary>
        private static void RevisarDescarga(GenCFDI gen, string uuid)
        {
            Assert.False(gen.IsError, gen.GetMsgLastError());
            string f = Path.Combine(gen.PathCfdiExplorer, uuid + ".xml");
            Assert.True(File.Exists(f));
            // The stamped comprobante is read, and its TimbreFiscalDigital is found under
            // Complemento; each seal must equal its cfdi column, with the row found by the UUID in
            // uf_FolioSAT.
            var c = ApoyoVentas.Timbrado(uuid);
            var tfd = ApoyoVentas.Nodo(ApoyoVentas.Nodo(c, "Complemento"), "TimbreFiscalDigital");
            Assert.Contains("UUID=\"" + uuid + "\"", File.ReadAllText(f));
            // The column name goes in through {0}, while the UUID stays a query parameter.
            const string sql = "SELECT {0} FROM cfdi WHERE uf_FolioSAT = @p";
            Assert.Equal(c.GetAttribute("Sello"), Entorno.Valor(string.Format(sql, "uf_SelloDigital"), uuid));
            Assert.Equal(tfd.GetAttribute("SelloSAT"), Entorno.Valor(string.Format(sql, "uf_SelloDigitalSAT"), uuid));
            Assert.Equal(tfd.GetAttribute("NoCertificadoSAT"), Entorno.Valor(string.Format(sql, "uf_NoCertificadoSAT"), uuid));
            Assert.Equal(tfd.GetAttribute("FechaTimbrado"), Entorno.Valor(string.Format(sql, "uf_FechaHoraCerSAT"), uuid));
        }

        [Fact]
        public void DescargarCfdiConRfcGuardaElXmlYLosSellos()
        {
            GenCFDI gen = Timbrada();
            string uuid = gen.UUIdSat;
            // AAA010101AAA is the RFC that the service accepts for this comprobante; a different
            // RFC is refused, as the next test shows.
            gen.DownloadCfdi(uuid, "AAA010101AAA", false);
            RevisarDescarga(gen, uuid);
        }

        [Fact]
        public void DescargarCfdiTomaElRfcDeLaConfiguracion()
        {
            GenCFDI gen = Timbrada();
            string uuid = gen.UUIdSat;
            gen.DownloadCfdi(uuid, false);
            RevisarDescarga(gen, uuid);
            // Con otro RFC en FXCA101 el servicio ya no entrega el comprobante
            Entorno.Valor("UPDATE variables SET Valor = @p WHERE Nombre = 'FXCA101'", "XYZ010101AB1");
            gen.DownloadCfdi(uuid, true);
            Assert.True(gen.IsError);
            // La descarga fallida no borra la copia local
            Assert.StartsWith("[1101] Excepción al obtener el comprobante CFDI.", gen.GetMsgLastError());
            Assert.Contains("UUID=\"" + uuid + "\"", File.ReadAllText(Path.Combine(gen.PathCfdiExplorer, uuid + ".xml")));
        }

        [Fact]
        public void ObtenerCfdiRegresaElXmlTimbrado()
        {
            GenCFDI gen = Timbrada();
            string uuid = gen.UUIdSat;
            // The returned text must equal the file saved by the service exactly; an unknown
            // random UUID gives "" and sets IsError rather than throwing.
            string xml = gen.ObtenerCfdi("AAA010101AAA", uuid);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            Assert.Equal(File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("TIMBRADO33_DIR"), uuid + ".xml")), xml);
            Assert.Equal("", gen.ObtenerCfdi("AAA010101AAA", Guid.NewGuid().ToString().ToUpper()));
            Assert.True(gen.IsError);
        }

        [Fact]
        public void ImprimirAbreElVisorConElArchivo()
        {
            GenCFDI gen = Timbrada();
            string uuid = gen.UUIdSat;
            gen.DownloadCfdi(uuid, "AAA010101AAA");
            // The line count before printing lets EsperarLinea look only at lines added afterward.
            int antes = ApoyoVentas.Bitacora().Length;
            gen.PrintCFDIs(uuid);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            // The viewer must be started with the full path of the downloaded XML as its argument.
            Assert.True(ApoyoVentas.EsperarLinea(antes, "cfdi.view.details.exe " + Path.Combine(gen.PathCfdiExplorer, uuid + ".xml")));
            // A random UUID has no downloaded file, so printing ends with the missing-resource
            // message.
            gen.PrintCFDIs(Guid.NewGuid().ToString());
            Assert.True(gen.IsError);
            Assert.Equal("El recurso solicitado no existe.", gen.GetMsgLastError());
        }

        [Fact]
        public void ExportarCopiaLosArchivosALaCarpetaElegida()
        {
            GenCFDI gen = Timbrada();
            string uuid = gen.UUIdSat;
            gen.DownloadCfdi(uuid, "AAA010101AAA");
            // A folder per UUID in the temp path keeps runs apart; it is deleted at the end.
            string destino = Path.Combine(Path.GetTempPath(), "exportar-" + uuid);
            Directory.CreateDirectory(destino);
            var textos = Dialogos.Responder(() => gen.ExpotarFiles(uuid), f =>
            {
                // En Mono el FolderBrowserDialog es un formulario (CommonDialog.DialogForm) cuyo campo 'owner' es el diálogo
                var dlg = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as FolderBrowserDialog;
                // The path is set before the form closes so that the export uses it; forms without
                // that field give a null dlg and are only closed.
                if (dlg != null) dlg.SelectedPath = destino;
                Dialogos.Cerrar(f);
            });
            // Exactly one dialog text is recorded, and the exported copy must match the downloaded
            // XML text for text.
            Assert.Single(textos);
            Assert.Equal(File.ReadAllText(Path.Combine(gen.PathCfdiExplorer, uuid + ".xml")), File.ReadAllText(Path.Combine(destino, uuid + ".xml")));
            Directory.Delete(destino, true);
        }

        [Fact]
        public void LlamarProgramasAcompanantes()
        {
            GenCFDI gen = Entorno.Nuevo();
            // Taken once; each later EsperarLinea searches all the lines added after this point
            // for its own line.
            int antes = ApoyoVentas.Bitacora().Length;
            // Uno a la vez: los acompañantes escriben en la misma bitácora y dos a la vez pueden pisarse.
            gen.CallExeProgram("r5.decimales.cmd.exe", "7 demo");
            Assert.True(ApoyoVentas.EsperarLinea(antes, "r5.decimales.cmd.exe 7 demo"));
            gen.CallTalnozaCfdiEmail("correo 1");
            Assert.True(ApoyoVentas.EsperarLinea(antes, "talnoza.cfdiemail.exe correo 1"));
            gen.CallTalnozaCFDIPrintConfig("impresion 2");
            Assert.True(ApoyoVentas.EsperarLinea(antes, "CFDIPrintConfig.exe impresion 2"));
            // A missing executable is reported in one message box that names it, and nothing is
            // started.
            var textos = Dialogos.Responder(() => gen.CallExeProgram("no.existe.exe", "x"), Dialogos.Cerrar);
            Assert.Equal(new[] { "El ejecutable: \"no.existe.exe\" no existe" }, textos);
        }
    }
}
