// Sustituto (stand-in) del servicio de timbrado CFDI 3.3 (talnoza.Timbrado33): timbra en el mismo
// proceso. Verifica el sello del comprobante, agrega el TimbreFiscalDigital y guarda <UUID>.xml en
// la carpeta TIMBRADO33_DIR (o "timbrado33" en la carpeta temporal). No revisa ninguna licencia.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace talnoza.Timbrado33
{
    /// <summary>
    /// Identificadores que regresa el timbrado.
    /// </summary>
    public class IdComprobante
    {
        public string UUId { get; set; }
        public string Id { get; set; }
    }

    public static class Comprobante
    {
        const string NsCfdi = "http://www.sat.gob.mx/cfd/3";
        const string NsTfd = "http://www.sat.gob.mx/TimbreFiscalDigital";
        // RFC del proveedor de certificación que representa este sustituto
        const string RfcProvCertif = "SPC010101AAA";

        /// <summary>
        /// Carpeta donde se guardan los comprobantes timbrados (y la llave del sustituto).
        /// </summary>
        private static string Carpeta
        {
            get
            {
                string d = Environment.GetEnvironmentVariable("TIMBRADO33_DIR");
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Path.GetTempPath(), "timbrado33");
                Directory.CreateDirectory(d);
                return d;
            }
        }

        /// <summary>
        /// Timbra el comprobante. El código ("code") solo se recibe; no se revisa.
        /// </summary>
        public static IdComprobante TimbrarEx(string cta, string pwd, byte[] xml, string code)
        {
            RevisarCuenta(cta, pwd);
            if (xml == null || xml.Length == 0) throw new Exception("No se recibió el comprobante.");
            string texto = new UTF8Encoding(false).GetString(xml).TrimStart('\uFEFF');
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.LoadXml(texto);
            XmlElement raiz = doc.DocumentElement;
            if (raiz.LocalName != "Comprobante" || raiz.NamespaceURI != NsCfdi)
                throw new Exception("El documento no es un Comprobante CFDI 3.3.");
            if (raiz.SelectSingleNode("*/*[local-name()='TimbreFiscalDigital']") != null)
                throw new Exception("El comprobante ya está timbrado.");
            string sello = raiz.GetAttribute("Sello");
            string cert = raiz.GetAttribute("Certificado");
            if (sello == "" || cert == "") throw new Exception("El comprobante no tiene sello o certificado.");

            // Verificar el sello sobre la cadena original
            string cadena = CadenaOriginal(texto);
            bool valido;
            try
            {
                using (X509Certificate2 x = new X509Certificate2(Convert.FromBase64String(cert)))
                using (RSA rsa = x.GetRSAPublicKey())
                    valido = rsa.VerifyData(Encoding.UTF8.GetBytes(cadena), Convert.FromBase64String(sello), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            catch (Exception ex)
            {
                throw new Exception("No se pudo verificar el sello del comprobante: " + ex.Message);
            }
            if (!valido) throw new Exception("El sello del comprobante no es válido.");

            // Timbre fiscal digital
            string uuid = Guid.NewGuid().ToString().ToUpper();
            string fecha = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            using (RSA sat = LlaveSAT())
            {
                string noCert = NoCertificadoSAT(sat);
                string cadenaTfd = "||1.1|" + uuid + "|" + fecha + "|" + RfcProvCertif + "|" + sello + "|" + noCert + "||";
                string selloSat = Convert.ToBase64String(sat.SignData(Encoding.UTF8.GetBytes(cadenaTfd), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

                XmlElement tfd = doc.CreateElement("tfd", "TimbreFiscalDigital", NsTfd);
                tfd.SetAttribute("xmlns:tfd", NsTfd);
                tfd.SetAttribute("Version", "1.1");
                tfd.SetAttribute("UUID", uuid);
                tfd.SetAttribute("FechaTimbrado", fecha);
                tfd.SetAttribute("RfcProvCertif", RfcProvCertif);
                tfd.SetAttribute("SelloCFD", sello);
                tfd.SetAttribute("NoCertificadoSAT", noCert);
                tfd.SetAttribute("SelloSAT", selloSat);

                // Se usa el Complemento existente; si no hay, se crea antes de la Addenda (si existe)
                XmlElement comp = null, addenda = null;
                foreach (XmlNode n in raiz.ChildNodes)
                {
                    if (n.NodeType != XmlNodeType.Element || n.NamespaceURI != NsCfdi) continue;
                    if (n.LocalName == "Complemento") comp = (XmlElement)n;
                    if (n.LocalName == "Addenda") addenda = (XmlElement)n;
                }
                if (comp == null)
                {
                    comp = doc.CreateElement(raiz.Prefix, "Complemento", NsCfdi);
                    if (addenda != null) raiz.InsertBefore(comp, addenda);
                    else raiz.AppendChild(comp);
                }
                comp.AppendChild(tfd);
            }
            // El archivo se guarda en UTF-8; la declaración debe decirlo
            if (doc.FirstChild is XmlDeclaration) ((XmlDeclaration)doc.FirstChild).Encoding = "utf-8";
            File.WriteAllText(Path.Combine(Carpeta, uuid + ".xml"), doc.OuterXml, new UTF8Encoding(false));
            return new IdComprobante { UUId = uuid, Id = Guid.NewGuid().ToString("N").ToUpper() };
        }

        /// <summary>
        /// Regresa el texto del comprobante timbrado guardado.
        /// </summary>
        public static string ObtenerCFDI(string cta, string pwd, string rfc, string uuid)
        {
            RevisarCuenta(cta, pwd);
            string f = Path.Combine(Carpeta, (uuid ?? "").Trim().ToUpper() + ".xml");
            if (string.IsNullOrEmpty(uuid) || !File.Exists(f)) throw new Exception("No existe el comprobante con UUID " + uuid + ".");
            string texto = File.ReadAllText(f, Encoding.UTF8);
            if (!string.IsNullOrEmpty(rfc))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(texto);
                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("cfdi", NsCfdi);
                XmlElement emisor = doc.SelectSingleNode("/cfdi:Comprobante/cfdi:Emisor", ns) as XmlElement;
                if (emisor == null || !string.Equals(emisor.GetAttribute("Rfc"), rfc.Trim(), StringComparison.OrdinalIgnoreCase))
                    throw new Exception("El comprobante " + uuid + " no pertenece al RFC " + rfc + ".");
            }
            return texto;
        }

        private static void RevisarCuenta(string cta, string pwd)
        {
            if (string.IsNullOrEmpty(cta)) throw new Exception("No se indicó la cuenta de timbrado.");
            if (string.IsNullOrEmpty(pwd)) throw new Exception("No se indicó la contraseña de la cuenta de timbrado.");
        }

        /// <summary>
        /// Cadena original con cadenaoriginal_3_3.xslt de la carpeta de trabajo.
        /// </summary>
        private static string CadenaOriginal(string texto)
        {
            string f = Path.GetFullPath("cadenaoriginal_3_3.xslt");
            if (!File.Exists(f)) throw new Exception("No se encontró cadenaoriginal_3_3.xslt en la carpeta de trabajo.");
            XslCompiledTransform xslt = new XslCompiledTransform();
            xslt.Load(f);
            using (XmlReader r = XmlReader.Create(new StringReader(texto)))
            using (StringWriter sw = new StringWriter())
            {
                xslt.Transform(r, null, sw);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Llave RSA del sustituto para el SelloSAT: se crea la primera vez y se guarda en la carpeta.
        /// </summary>
        private static RSA LlaveSAT()
        {
            string f = Path.Combine(Carpeta, "sat.key.xml");
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);
            rsa.PersistKeyInCsp = false;
            if (File.Exists(f))
                rsa.FromXmlString(File.ReadAllText(f));
            else
                File.WriteAllText(f, rsa.ToXmlString(true));
            return rsa;
        }

        /// <summary>
        /// Número de certificado (20 dígitos) calculado de la llave pública del sustituto.
        /// </summary>
        private static string NoCertificadoSAT(RSA rsa)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] h = sha.ComputeHash(rsa.ExportParameters(false).Modulus);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < 20; i++) sb.Append(h[i] % 10);
                return sb.ToString();
            }
        }
    }
}
