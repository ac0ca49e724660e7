/*
 * Tests the CFDI generator against a database fixture. Each test gets a GenCFDI from Entorno and
 * stamps a cash sale, credit sale, credit note or global invoice. It then reloads the stamped
 * Comprobante by UUID through ApoyoVentas.Timbrado and checks its attributes and the rows read
 * back from cfdi, venta and dcxc. Some tests first change fixture data with UPDATE statements
 * through Entorno.Valor. ApoyoVentas also reads companions.log, so a test can see which lines a
 * stamping appended to it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using MySqlConnector;
using talnoza.genCFDI33;
using Xunit;

namespace tests
{
    /// <summary>
    /// Timbrado de ventas, notas de crédito y facturas globales; cuenta de timbrado.
    /// </summary>
    [Collection("bd")]
    public class VentasTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test method, so Recargar runs before each test,
        /// including those that issue UPDATEs.
        /// </summary>
        public VentasTests() { Entorno.Recargar(); }

        [Fact]
        public void VentaDeContadoSeTimbraComoPUE()
        {
            // Recording the log length first lets the last assertion look only at lines appended
            // by this stamping.
            int antes = ApoyoVentas.Bitacora().Length;
            GenCFDI gen = Entorno.Nuevo();
            gen.GetDoctoVenta(1);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            Assert.True(gen.IsTimbrado);
            // Timbrado first asserts the UUID is 36 characters long, so a failed stamping with an
            // empty UUIdSat stops there and not inside LoadXml.
            XmlElement c = ApoyoVentas.Timbrado(gen.UUIdSat);
            Assert.Equal("PUE", c.GetAttribute("MetodoPago"));
            Assert.Equal("I", c.GetAttribute("TipoDeComprobante"));
            Assert.Equal("01", c.GetAttribute("FormaPago"));
            Assert.Equal("1146.74", c.GetAttribute("Total"));
            // Valor binds its second argument to @p, and its results are compared as text, which
            // is why a numeric type is "3" and a bit column is "True".
            Assert.Equal("3", Entorno.Valor("SELECT uf_Tipo FROM cfdi WHERE uf_IVenta = 1 AND uf_FolioSAT = @p", gen.UUIdSat));
            Assert.Equal("True", Entorno.Valor("SELECT Timbrado FROM venta WHERE Sys_PK = @p", 1));
            // Contains on the sequence of lines requires an exact whole-line match, not a
            // substring.
            Assert.Contains("r5.decimales.cmd.exe 1 demo", ApoyoVentas.Bitacora().Skip(antes));
        }

        [Fact]
        public void VentaACreditoSeTimbraComoPPDYAnotaElFolioEnSuCuenta()
        {
            GenCFDI gen = Entorno.Nuevo();
            // Sale 2 is on credit, so the expected payment method changes to PPD and the form of
            // payment to 99.
            gen.GetDoctoVenta(2);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            XmlElement c = ApoyoVentas.Timbrado(gen.UUIdSat);
            Assert.Equal("PPD", c.GetAttribute("MetodoPago"));
            Assert.Equal("99", c.GetAttribute("FormaPago"));
            // La sentencia A20BC6F9E5AB45428EBB14A66B26CC00 pasa el UUID a la cuenta por cobrar
            Assert.Equal(gen.UUIdSat, Entorno.Valor("SELECT uf_FolioSAT FROM dcxc WHERE IVenta = @p", 2));
        }

        [Fact]
        public void NotaDeCreditoSeTimbraComoEgreso()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.GetDoctoVenta(5);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            XmlElement c = ApoyoVentas.Timbrado(gen.UUIdSat);
            Assert.Equal("E", c.GetAttribute("TipoDeComprobante"));
            // Unlike the income invoice above, the credit note is expected as type E with its own
            // total.
            Assert.Equal("290.00", c.GetAttribute("Total"));
            // Sin el diálogo nadie elige las facturas relacionadas: el CFDI sale sin CfdiRelacionados
            Assert.Null(ApoyoVentas.Nodo(c, "CfdiRelacionados"));
            Assert.Equal("3", Entorno.Valor("SELECT uf_Tipo FROM cfdi WHERE uf_IVenta = 5 AND uf_FolioSAT = @p", gen.UUIdSat));
        }

        [Fact]
        public void DocumentoTimbradoONoSoportadoSeRechaza()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.GetDoctoVenta(6);
            // The same generator is reused, so IsError and the message reflect only the most
            // recent call.
            Assert.True(gen.IsError);
            Assert.Equal("Este documento ya cuenta con CFDI.", gen.GetMsgLastError());
            gen.GetDoctoVenta(9);
            Assert.True(gen.IsError);
            Assert.Equal("El documento solicitado no esta soportado.", gen.GetMsgLastError());
            // The query expects exactly one cfdi row across documents 6 and 9 after both
            // rejections.
            Assert.Equal("1", Entorno.Valor("SELECT COUNT(*) FROM cfdi WHERE uf_IVenta IN (6, @p)", 9));
        }

        /// <summary>
        /// The theory runs twice, once for sale 10 in pesos and once for sale 14 in dollars.
        /// </summary>
        [Theory]
        [InlineData(10, "MXN", "905.00")]
        [InlineData(14, "USD", "69.99")]
        public void FacturaGlobalEnPesosYEnDolares(int venta, string moneda, string total)
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.GenFacturaGlobal(venta);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            XmlElement c = ApoyoVentas.Timbrado(gen.UUIdSat);
            Assert.Equal(moneda, c.GetAttribute("Moneda"));
            Assert.Equal("XAXX010101000", ApoyoVentas.Nodo(c, "Receptor").GetAttribute("Rfc"));
            Assert.Equal(total, c.GetAttribute("Total"));
            // GetAttribute returns "" for a missing attribute, so the peso invoice must omit
            // TipoCambio, while the dollar one carries it with six decimals.
            Assert.Equal(moneda == "USD" ? "17.250000" : "", c.GetAttribute("TipoCambio"));
            // Total = SubTotal - Descuento + TotalImpuestosTrasladados
            Func<XmlElement, string, decimal> n = (e, a) => e.HasAttribute(a) ? decimal.Parse(e.GetAttribute(a), CultureInfo.InvariantCulture) : 0m;
            // The helper n counts a missing attribute as 0, so an invoice without Descuento still
            // balances. It parses with InvariantCulture because the XML uses a dot as the decimal
            // separator.
            Assert.Equal(n(c, "Total"), n(c, "SubTotal") - n(c, "Descuento") + n(ApoyoVentas.Nodo(c, "Impuestos"), "TotalImpuestosTrasladados"));
            // The sale number is concatenated into the query text; only the UUID is bound to @p.
            Assert.Equal("3", Entorno.Valor("SELECT uf_Tipo FROM cfdi WHERE uf_IVenta = " + venta + " AND uf_FolioSAT = @p", gen.UUIdSat));
        }

        [Fact]
        public void PartidaConIepsDeTasaSoloPorcientoSeQuedaEnElCfdi()
        {
            // El producto 2 (partidas 12 y 121) y la partida 51 llevan IEPS con la tasa "%|Sin IEPS"
            Entorno.Valor("UPDATE producto SET IImpuesto1 = 4 WHERE Sys_PK = @p", 2);
            // This sets IEPS on one sale line directly, in addition to the product change above.
            Entorno.Valor("UPDATE dventa SET IEPS = 20 WHERE Sys_PK = @p", 51);
            Func<XmlElement, string, decimal> n = (e, a) => e.HasAttribute(a) ? decimal.Parse(e.GetAttribute(a), CultureInfo.InvariantCulture) : 0m;
            // The same checks run on three documents (sale 1, credit note 5 and global 10), each
            // stamped by a fresh generator.
            foreach (var timbrar in new Action<GenCFDI>[] { g => g.GetDoctoVenta(1), g => g.GetDoctoVenta(5), g => g.GenFacturaGlobal(10) })
            {
                GenCFDI gen = Entorno.Nuevo();
                timbrar(gen);
                Assert.False(gen.IsError, gen.GetMsgLastError());
                XmlElement c = ApoyoVentas.Timbrado(gen.UUIdSat);
                XmlNodeList conceptos = ApoyoVentas.Nodo(c, "Conceptos").ChildNodes;
                // Summing every concept's Importe and comparing it with SubTotal shows that no
                // line carrying the IEPS rate was dropped from Conceptos.
                decimal importes = conceptos.Cast<XmlElement>().Sum(e => n(e, "Importe"));
                Assert.Equal(n(c, "SubTotal"), importes);
                Assert.Equal(n(c, "Total"), n(c, "SubTotal") - n(c, "Descuento") + n(ApoyoVentas.Nodo(c, "Impuestos"), "TotalImpuestosTrasladados"));
                // Cada partida (y cada ticket de la global) conserva su IVA
                Assert.All(conceptos.Cast<XmlElement>(), e => Assert.NotNull(ApoyoVentas.Nodo(e, "Impuestos")));
            }
        }

        [Fact]
        public void TipoCambioDeNotaDeCreditoConSeisDecimales()
        {
            // The exchange rate goes in as a decimal with six places and must come out unrounded
            // as "19.123456".
            Entorno.Valor("UPDATE venta SET Moneda = 'USD', TipoCambio = @p WHERE Sys_PK = 5", 19.123456m);
            GenCFDI gen = Entorno.Nuevo();
            gen.GetDoctoVenta(5);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            Assert.Equal("19.123456", ApoyoVentas.Timbrado(gen.UUIdSat).GetAttribute("TipoCambio"));
        }

        [Fact]
        public void FacturaGlobalConIvaDeOchoPorCiento()
        {
            // The Tasa column holds text in the form rate|label, so rewriting row 1 changes the
            // rate the global invoice applies.
            Entorno.Valor("UPDATE impuesto SET Tasa = @p WHERE Sys_PK = 1", "8|IVA 8%");
            GenCFDI gen = Entorno.Nuevo();
            gen.GenFacturaGlobal(14);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            XmlElement c = ApoyoVentas.Timbrado(gen.UUIdSat);
            // This takes the first Traslado under the document-level Impuestos, not under a
            // concept.
            XmlElement tr = (XmlElement)ApoyoVentas.Nodo(ApoyoVentas.Nodo(c, "Impuestos"), "Traslados").FirstChild;
            Assert.Equal("0.080000", tr.GetAttribute("TasaOCuota"));
            Assert.Equal("002", tr.GetAttribute("Impuesto"));
            // The XPath starts with //, so it searches the whole document and picks the first
            // Traslado found inside any Concepto.
            Assert.Equal("002", ((XmlElement)c.SelectSingleNode("//*[local-name()='Concepto']//*[local-name()='Traslado']")).GetAttribute("Impuesto"));
        }

        [Fact]
        public void VentaConComaDecimalEnLaCulturaConservaLasTasas()
        {
            // The thread culture is saved so the finally block can restore it. Otherwise de-DE
            // would stay on the thread for later tests.
            CultureInfo antes = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so this checks that parsing and the
            // rates written to the XML still use the dot.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var t = new iTrasla();
                t.analizaClave("IVA|0.16");
                Assert.Equal(0.16m, t.Tasa);
                GenCFDI gen = Entorno.Nuevo();
                gen.GetDoctoVenta(1);
                Assert.False(gen.IsError, gen.GetMsgLastError());
                XmlElement c = ApoyoVentas.Timbrado(gen.UUIdSat);
                var tasas = ApoyoVentas.Nodo(ApoyoVentas.Nodo(c, "Impuestos"), "Traslados").ChildNodes.Cast<XmlElement>().Select(e => e.GetAttribute("TasaOCuota"));
                // The rates are sorted as strings; "0.080000" sorts before "0.160000", which fixes
                // the order of the expected array.
                Assert.Equal(new[] { "0.080000", "0.160000" }, tasas.OrderBy(x => x));
            }
            finally { Thread.CurrentThread.CurrentCulture = antes; }
        }

        [Fact]
        public void TimbrarRechazaUnSelloAlterado()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.GetDoctoVenta(1);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            // El documento sellado con otro total ya no corresponde a su sello
            string xml = gen.ToString().Replace("Total=\"1146.74\"", "Total=\"1.00\"");
            // The edited XML is sent to Timbrar with the demo account. The error must carry the
            // [1102] prefix, mention the seal and leave UUIdSat empty.
            gen.Timbrar("demo", "demo", xml);
            Assert.True(gen.IsError);
            Assert.StartsWith("[1102] Excepción al Timbrar el CFDI.", gen.GetMsgLastError());
            Assert.Contains("sello", gen.GetMsgLastError());
            Assert.Equal("", gen.UUIdSat);
        }

        [Fact]
        public void CuentaDeTimbradoDeLasPropiedadesODeLaConfiguracionLocal()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.GetCtaCtiAndPassword();
            Assert.Equal("demo", gen.CtaTimbrado);
            Assert.Equal("demo", gen.PwdCtaTimbrado);
            // With CtaTimbrado cleared, the next call must throw exactly Exception, because
            // Assert.Throws does not accept a derived type.
            gen.CtaTimbrado = "";
            var ex = Assert.Throws<Exception>(() => gen.GetCtaCtiAndPassword());
            Assert.Equal("No se logró obtener la cuenta de timbrado desde la configuración local de su equipo.", ex.Message);
        }
    }

    /// <summary>
    /// Apoyos de las pruebas de ventas, descargas y cancelaciones: el XML timbrado y las líneas
    /// de companions.log.
    /// </summary>
    internal static class ApoyoVentas
    {
        /// <summary>
        /// El Comprobante timbrado que guardó el sustituto de timbrado.
        /// </summary>
        public static XmlElement Timbrado(string uuid)
        {
            // The ?? "" makes a null UUID fail this length check instead of throwing
            // NullReferenceException; 36 is the length of a hyphenated UUID.
            Assert.Equal(36, (uuid ?? "").Length);
            var d = new XmlDocument();
            d.LoadXml(talnoza.Timbrado33.Comprobante.ObtenerCFDI("demo", "demo", "", uuid));
            return d.DocumentElement;
        }

        /// <summary>
        /// Primer hijo con ese nombre local.
        /// </summary>
        public static XmlElement Nodo(XmlElement e, string nombre)
        {
            // The relative "*" matches only direct children, and local-name() ignores namespace
            // prefixes. The result is null when no child matches, which the credit-note test
            // relies on.
            return e.SelectSingleNode("*[local-name()='" + nombre + "']") as XmlElement;
        }

        public static string[] Bitacora()
        {
            string f = Path.Combine(Entorno.Base, "companions.log");
            // A missing log yields an empty array, so a baseline taken before the first write is
            // 0.
            return File.Exists(f) ? File.ReadAllLines(f) : new string[0];
        }

        /// <summary>
        /// Espera (Process.Start no espera al programa) a que companions.log tenga la línea después de 'antes'.
        /// </summary>
        public static bool EsperarLinea(int antes, string linea)
        {
            // This polls up to 50 times at 200 ms each, roughly ten seconds, then returns false
            // instead of throwing.
            for (int i = 0; i < 50; i++)
            {
                if (Bitacora().Skip(antes).Contains(linea)) return true;
                Thread.Sleep(200);
            }
            return false;
        }
    }
}
