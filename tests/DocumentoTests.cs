/*
 * Checks certificate inspection, XSD validation messages and the stamped XML of sale 1, using demo
 * data reloaded before each test. The XSD test writes a throwaway schema to the temp folder and
 * captures each message box through Dialogos.Responder. The sale test reads the stamped file from
 * the folder named by TIMBRADO33_DIR. It verifies the seal with the certificate embedded in the
 * document, then checks the payment method, per-line taxes, the amount in words in the addenda and
 * the stored cfdi row.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using talnoza.genCFDI33;
using Xunit;

namespace tests
{
    /// <summary>
    /// Certificados, validación contra XSD y el CFDI de una venta de contado.
    /// </summary>
    [Collection("bd")]
    public class DocumentoTests
    {
        public DocumentoTests() { Entorno.Recargar(); }

        [Fact]
        public void TestCerDescribeElCertificadoYRechazaOtraContrasena()
        {
            GenCFDI gen = Entorno.Nuevo();
            // The first line of the description holds the subject; later lines carry the
            // certificate number and validity.
            string s = gen.TestCer("demo/demo.cer", "demo/demo.key", "12345678a");
            Assert.False(gen.IsError, gen.GetMsgLastError());
            Assert.Contains("CN=EMPRESA DEMO SA DE CV", s.Split('\n')[0]);
            Assert.Contains("NumeroCertificado: 30001000000300023708", s);
            Assert.Contains("EsValido: True", s);

            // A wrong password sets IsError and returns an empty string.
            s = gen.TestCer("demo/demo.cer", "demo/demo.key", "otra");
            Assert.True(gen.IsError);
            Assert.Equal("", s);
        }

        [Fact]
        public void ValidarWithXSDAvisaElResultado()
        {
            // The GUID in the file name keeps separate runs from sharing one temp schema.
            string xsd = Path.Combine(Path.GetTempPath(), "pago-" + Guid.NewGuid().ToString("N") + ".xsd");
            File.WriteAllText(xsd, "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='Pago'><xs:complexType>" +
                "<xs:attribute name='Monto' type='xs:decimal' use='required'/></xs:complexType></xs:element></xs:schema>");
            GenCFDI gen = Entorno.Nuevo();
            // Each of the four calls should show exactly one message box, and Cerrar closes every
            // form so the next call can proceed.
            var textos = Dialogos.Responder(() =>
            {
                gen.ValidarWithXSD("<Pago Monto='10.50'/>", xsd);
                gen.ValidarWithXSD("<Pago Monto='diez'/>", xsd);
                // Appending .no points to a schema file that does not exist, which produces the
                // third message.
                gen.ValidarWithXSD("<Pago Monto='1'/>", xsd + ".no");
                gen.ValidarWithXSD("", xsd);
            }, Dialogos.Cerrar);
            File.Delete(xsd);
            // The count shows that each call showed one message, collected in call order.
            Assert.Equal(4, textos.Count);
            Assert.Equal("Documeto correctamente formado", textos[0]);
            Assert.StartsWith("Linea: 1 >> Posición: ", textos[1]);
            Assert.Contains(" >> ERROR: ", textos[1]);
            Assert.Equal("El archivo XSD de validación no existe", textos[2]);
            Assert.Equal("Documento en blanco.", textos[3]);
        }

        [Fact]
        public void VentaDeContadoSeTimbraComoPUE()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.GetDoctoVenta(1);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            string uuid = gen.UUIdSat;
            // The stamped XML is stored under the UUID as file name in the folder that
            // TIMBRADO33_DIR names.
            string texto = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("TIMBRADO33_DIR"), uuid + ".xml"), Encoding.UTF8);
            var doc = new XmlDocument();
            doc.LoadXml(texto);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("cfdi", "http://www.sat.gob.mx/cfd/3");
            XmlElement c = doc.DocumentElement;

            // El sello se verifica con el certificado del propio comprobante sobre su cadena original
            var xslt = new XslCompiledTransform();
            xslt.Load(Path.Combine(Entorno.Base, "cadenaoriginal_3_3.xslt"));
            var cadena = new StringWriter();
            using (XmlReader r = XmlReader.Create(new StringReader(texto))) xslt.Transform(r, null, cadena);
            // The check uses RSA PKCS#1 v1.5 with SHA-256 over the UTF-8 bytes of the cadena
            // original, so any change to the sealed content fails here.
            using (var x = new X509Certificate2(Convert.FromBase64String(c.GetAttribute("Certificado"))))
            using (RSA rsa = x.GetRSAPublicKey())
                Assert.True(rsa.VerifyData(Encoding.UTF8.GetBytes(cadena.ToString()), Convert.FromBase64String(c.GetAttribute("Sello")), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            Assert.Equal("30001000000300023708", c.GetAttribute("NoCertificado"));

            Assert.Equal("PUE", c.GetAttribute("MetodoPago"));
            Assert.Equal("01", c.GetAttribute("FormaPago"));
            Assert.Equal("G03", doc.SelectSingleNode("cfdi:Comprobante/cfdi:Receptor/@UsoCFDI", ns).Value);
            // Attributes are parsed with the invariant culture, which reads the dot as the decimal
            // separator whatever the machine's locale.
            Func<XmlNode, string, decimal> Num = (n, a) => decimal.Parse(((XmlElement)n).GetAttribute(a), CultureInfo.InvariantCulture);
            XmlNode imp = doc.SelectSingleNode("cfdi:Comprobante/cfdi:Impuestos", ns);
            decimal total = Num(c, "Total");
            Assert.Equal(1146.74m, total);
            // Ties the header amounts together: Total equals SubTotal minus Descuento plus
            // TotalImpuestosTrasladados.
            Assert.Equal(total, Num(c, "SubTotal") - Num(c, "Descuento") + Num(imp, "TotalImpuestosTrasladados"));

            // Partidas: IVA 16% (con pedimento), IEPS 8% + IVA 16% y exenta
            var conceptos = doc.SelectNodes("cfdi:Comprobante/cfdi:Conceptos/cfdi:Concepto", ns).Cast<XmlElement>().ToList();
            Assert.Equal(3, conceptos.Count);
            // Each line's transfers are joined as "Impuesto TipoFactor TasaOCuota" with
            // semicolons; an exempt line has no TasaOCuota, hence the trailing space in the third
            // expectation.
            Func<XmlElement, string> Traslados = e => string.Join(";", e.SelectNodes("cfdi:Impuestos/cfdi:Traslados/cfdi:Traslado", ns).Cast<XmlElement>()
                .Select(t => t.GetAttribute("Impuesto") + " " + t.GetAttribute("TipoFactor") + " " + t.GetAttribute("TasaOCuota")));
            Assert.Equal("002 Tasa 0.160000", Traslados(conceptos[0]));
            Assert.Equal("003 Tasa 0.080000;002 Tasa 0.160000", Traslados(conceptos[1]));
            Assert.Equal("002 Exento ", Traslados(conceptos[2]));
            Assert.Equal("21  47  3807  1003832", conceptos[0].SelectSingleNode("cfdi:InformacionAduanera/@NumeroPedimento", ns).Value);

            // Importe con letra en la addenda
            string letra = doc.SelectSingleNode("//*[local-name()='etiqueta'][@id='NumLetraTotalDocumento']/@valor").Value;
            // The expected text is built with NumerosEnLetras itself, so the StartsWith check
            // below is what pins the wording.
            Assert.Equal(NumerosEnLetras.ParteEntera(total) + " PESO MEXICANO " + NumerosEnLetras.ParteDecimal(total) + " MXN", letra);
            Assert.StartsWith("MIL CIENTO CUARENTA Y SEIS ", letra);

            // ToString es el documento enviado a timbrar; la tabla cfdi guarda el timbrado
            Assert.Equal(c.GetAttribute("Sello"), XDoc(gen.ToString()).DocumentElement.GetAttribute("Sello"));
            // Exactly one type 3 cfdi row for sale 1 must hold the new UUID.
            Assert.Equal("1", Entorno.Valor("SELECT COUNT(*) FROM cfdi WHERE uf_IVenta = 1 AND uf_Tipo = 3 AND uf_FolioSAT = @p", uuid));
        }

        /// <summary>
        /// Parses a string into an XmlDocument; used only for the output of ToString.
        /// </summary>
        private static XmlDocument XDoc(string xml)
        {
            var d = new XmlDocument();
            d.LoadXml(xml);
            return d;
        }
    }
}
