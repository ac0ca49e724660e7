// Sustituto (stand-in) de la biblioteca de documentos CFDI 3.3: el comprobante (escritura y lectura del XML,
// sello del emisor con la cadena original por XSLT, y manejo de la addenda como texto).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace talnoza.cfdi.v33
{
    /// <summary>
    /// Comprobante fiscal digital versión 3.3
    /// </summary>
    public class CFDI
    {
        internal const string NsCfdi = "http://www.sat.gob.mx/cfd/3";

        public delegate Complemento firmaCrearComplemento(string ns, string xml);
        public enum OriginalStringsGeneratingMethod { UsingXSLT }

        /// <summary>
        /// Ruta del XSLT de la cadena original (relativa a la carpeta de trabajo)
        /// </summary>
        public static string SAT_XSLT_Path { get; set; }

        // Usuario y llave de la biblioteca: sólo se guardan
        private readonly string Usuario;
        private readonly string Llave;
        // Contenido (XML interior) del nodo Addenda
        private string Addenda = "";
        private readonly List<Concepto> Conceptos = new List<Concepto>();

        public CFDI(string Usuario, string Llave)
        {
            this.Usuario = Usuario;
            this.Llave = Llave;
        }

        /// <summary>
        /// Fábrica con la que se reconstruyen los complementos al leer un XML
        /// </summary>
        public firmaCrearComplemento CrearComplemento { get; set; }

        /// <summary>
        /// Decimales de SubTotal, Descuento, Total y TotalImpuestosTrasladados (con moneda XXX se usan 0)
        /// </summary>
        public int Decimales { get; set; } = 2;
        public string Serie { get; set; }
        public string Folio { get; set; }
        public DateTime Fecha { get; set; }
        public string sello { get; set; }
        public string FormaDePago { get; set; }
        public string NoCertificado { get; set; }
        public string certificado { get; set; }
        public string condicionesDePago { get; set; }
        public decimal subTotal { get; set; }
        public decimal descuento { get; set; }
        public string Moneda { get; set; }
        public decimal TipoCambio { get; set; }
        public decimal total { get; set; }
        public TipoDeComprobante tipoDeComprobante { get; set; }
        public string metodoDePago { get; set; }
        public string LugarExpedicion { get; set; }
        public CfdiRelacionados Relacionados { get; private set; } = new CfdiRelacionados();
        public Emisor Emisor { get; private set; } = new Emisor();
        public Receptor Receptor { get; private set; } = new Receptor();
        public Impuestos Impuestos { get; private set; } = new Impuestos();
        /// <summary>
        /// Complementos por el nombre de su elemento (p. ej. "Pagos", "TimbreFiscalDigital")
        /// </summary>
        public Dictionary<string, Complemento> Complementos { get; private set; } = new Dictionary<string, Complemento>();

        public void AgregarConcepto(Concepto Concepto)
        {
            Conceptos.Add(Concepto);
        }

        public void AgregarComplemento(Complemento Complemento)
        {
            AgregarComplemento(Complemento, Complemento.SetGlobalNameSpace);
        }

        /// <summary>
        /// Agrega un complemento; SetGlobalNameSpace: su espacio de nombres se declara en la raíz
        /// </summary>
        public void AgregarComplemento(Complemento Complemento, bool SetGlobalNameSpace)
        {
            Complemento.SetGlobalNameSpace = SetGlobalNameSpace;
            Complementos[XmlCfdi.Cargar(Complemento.XML()).DocumentElement.LocalName] = Complemento;
        }

        public void VaciarComplemento()
        {
            Complementos.Clear();
        }

        /// <summary>
        /// Agrega el XML de una addenda (ver addenda.GetElementCFDI)
        /// </summary>
        public void AgregarAddenda(string Xml)
        {
            Addenda += Xml;
        }

        // Con moneda XXX los importes se escriben sin decimales (p. ej. SubTotal y Total "0" del CFDI de pagos)
        private int Dec(int Propios)
        {
            return Moneda == "XXX" ? 0 : Propios;
        }

        /// <summary>
        /// Texto XML del comprobante
        /// </summary>
        public string XML()
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            XmlElement r = doc.CreateElement("cfdi", "Comprobante", NsCfdi);
            doc.AppendChild(r);
            XmlCfdi.Declarar(r, "cfdi", NsCfdi);
            // Complementos: los de espacio de nombres global se declaran en la raíz
            List<XmlElement> Compl = new List<XmlElement>();
            foreach (Complemento c in Complementos.Values)
            {
                XmlElement ce = (XmlElement)doc.ImportNode(XmlCfdi.Cargar(c.XML()).DocumentElement, true);
                if (c.SetGlobalNameSpace && ce.Prefix.Length > 0)
                {
                    ce.RemoveAttribute("xmlns:" + ce.Prefix);
                    if (!r.HasAttribute("xmlns:" + ce.Prefix)) XmlCfdi.Declarar(r, ce.Prefix, ce.NamespaceURI);
                }
                Compl.Add(ce);
            }
            int d = Dec(Decimales);
            XmlCfdi.Atributo(r, "Version", "3.3", true);
            XmlCfdi.Atributo(r, "Serie", Serie);
            XmlCfdi.Atributo(r, "Folio", Folio);
            XmlCfdi.Atributo(r, "Fecha", XmlCfdi.Fecha(Fecha), true);
            XmlCfdi.Atributo(r, "Sello", sello);
            XmlCfdi.Atributo(r, "FormaPago", FormaDePago);
            XmlCfdi.Atributo(r, "NoCertificado", NoCertificado);
            XmlCfdi.Atributo(r, "Certificado", certificado);
            XmlCfdi.Atributo(r, "CondicionesDePago", condicionesDePago);
            XmlCfdi.Atributo(r, "SubTotal", XmlCfdi.Importe(subTotal, d), true);
            if (descuento != 0) XmlCfdi.Atributo(r, "Descuento", XmlCfdi.Importe(descuento, d));
            XmlCfdi.Atributo(r, "Moneda", Moneda, true);
            if (TipoCambio != 0) XmlCfdi.Atributo(r, "TipoCambio", XmlCfdi.Numero(TipoCambio));
            XmlCfdi.Atributo(r, "Total", XmlCfdi.Importe(total, d), true);
            XmlCfdi.Atributo(r, "TipoDeComprobante", tipoDeComprobante.ToString(), true);
            XmlCfdi.Atributo(r, "MetodoPago", metodoDePago);
            XmlCfdi.Atributo(r, "LugarExpedicion", LugarExpedicion, true);
            if (Relacionados.Lista.Count > 0)
            {
                XmlElement rel = XmlCfdi.Hijo(r, "CfdiRelacionados");
                XmlCfdi.Atributo(rel, "TipoRelacion", Relacionados.TipoRelacion, true);
                foreach (CfdiRelacionado u in Relacionados.Lista)
                    XmlCfdi.Atributo(XmlCfdi.Hijo(rel, "CfdiRelacionado"), "UUID", u.UUID, true);
            }
            XmlElement e = XmlCfdi.Hijo(r, "Emisor");
            XmlCfdi.Atributo(e, "Rfc", Emisor.Rfc, true);
            XmlCfdi.Atributo(e, "Nombre", Emisor.Nombre);
            XmlCfdi.Atributo(e, "RegimenFiscal", Emisor.RegimenFiscal, true);
            e = XmlCfdi.Hijo(r, "Receptor");
            XmlCfdi.Atributo(e, "Rfc", Receptor.rfc, true);
            XmlCfdi.Atributo(e, "Nombre", Receptor.nombre);
            XmlCfdi.Atributo(e, "ResidenciaFiscal", Receptor.ResidenciaFiscal);
            XmlCfdi.Atributo(e, "NumRegIdTrib", Receptor.NumRegIdTrib);
            XmlCfdi.Atributo(e, "UsoCFDI", Receptor.UsoCFDI, true);
            XmlElement cs = XmlCfdi.Hijo(r, "Conceptos");
            foreach (Concepto c in Conceptos) EscribirConcepto(XmlCfdi.Hijo(cs, "Concepto"), c);
            if (Impuestos.Traslados.Count > 0)
            {
                e = XmlCfdi.Hijo(r, "Impuestos");
                XmlCfdi.Atributo(e, "TotalImpuestosTrasladados", XmlCfdi.Importe(Impuestos.totalImpuestosTrasladados, d), true);
                XmlElement ts = XmlCfdi.Hijo(e, "Traslados");
                foreach (Traslado t in Impuestos.Traslados)
                {
                    XmlElement te = XmlCfdi.Hijo(ts, "Traslado");
                    XmlCfdi.Atributo(te, "Impuesto", t.impuesto == ImpuestosTrasladados.IVA ? "002" : "003", true);
                    XmlCfdi.Atributo(te, "TipoFactor", t.TipoFactor, true);
                    XmlCfdi.Atributo(te, "TasaOCuota", XmlCfdi.Importe(t.TasaOCuota, 6), true);
                    XmlCfdi.Atributo(te, "Importe", XmlCfdi.Importe(t.Importe, Dec(t.Decimales)), true);
                }
            }
            if (Compl.Count > 0)
            {
                e = XmlCfdi.Hijo(r, "Complemento");
                foreach (XmlElement ce in Compl) e.AppendChild(ce);
            }
            if (Addenda.Length > 0) XmlCfdi.Hijo(r, "Addenda").InnerXml = Addenda;
            return XmlCfdi.Declaracion + XmlCfdi.Escribir(r, false);
        }

        private void EscribirConcepto(XmlElement e, Concepto c)
        {
            int d = Dec(c.Decimales);
            XmlCfdi.Atributo(e, "ClaveProdServ", c.ClaveProdServ, true);
            XmlCfdi.Atributo(e, "NoIdentificacion", c.noIdentificacion);
            XmlCfdi.Atributo(e, "Cantidad", XmlCfdi.Numero(c.cantidad), true);
            XmlCfdi.Atributo(e, "ClaveUnidad", c.ClaveUnidad, true);
            XmlCfdi.Atributo(e, "Unidad", c.unidad);
            XmlCfdi.Atributo(e, "Descripcion", c.descripcion, true);
            XmlCfdi.Atributo(e, "ValorUnitario", XmlCfdi.Importe(c.valorUnitario, d), true);
            XmlCfdi.Atributo(e, "Importe", XmlCfdi.Importe(c.importe, d), true);
            if (c.Descuento != 0) XmlCfdi.Atributo(e, "Descuento", XmlCfdi.Importe(c.Descuento, d));
            if (c.Impuestos.Traslados.Count > 0)
            {
                XmlElement ts = XmlCfdi.Hijo(XmlCfdi.Hijo(e, "Impuestos"), "Traslados");
                foreach (ConceptoTraslado t in c.Impuestos.Traslados)
                {
                    XmlElement te = XmlCfdi.Hijo(ts, "Traslado");
                    XmlCfdi.Atributo(te, "Base", XmlCfdi.Importe(t.Base, Dec(t.Decimales)), true);
                    XmlCfdi.Atributo(te, "Impuesto", t.Impuesto, true);
                    XmlCfdi.Atributo(te, "TipoFactor", t.TipoFactor, true);
                    if (t.TipoFactor == "Exento") continue;
                    XmlCfdi.Atributo(te, "TasaOCuota", XmlCfdi.Importe(t.TasaOCuota, 6), true);
                    XmlCfdi.Atributo(te, "Importe", XmlCfdi.Importe(t.Importe, Dec(t.Decimales)), true);
                }
            }
            foreach (InformacionAduanera a in c.Aduanas)
                XmlCfdi.Atributo(XmlCfdi.Hijo(e, "InformacionAduanera"), "NumeroPedimento", a.NumeroPedimento, true);
        }

        /// <summary>
        /// Carga el comprobante desde su texto XML (los decimales se toman de como vienen escritos los importes)
        /// </summary>
        public void LoadFromString(string Xml)
        {
            XmlElement r = XmlCfdi.Cargar(Xml).DocumentElement;
            if (r.LocalName != "Comprobante" || r.NamespaceURI != NsCfdi)
                throw new Exception("El documento no es un comprobante CFDI 3.3.");
            Serie = r.GetAttribute("Serie");
            Folio = r.GetAttribute("Folio");
            Fecha = XmlCfdi.LeerFecha(r, "Fecha");
            sello = r.GetAttribute("Sello");
            FormaDePago = r.GetAttribute("FormaPago");
            NoCertificado = r.GetAttribute("NoCertificado");
            certificado = r.GetAttribute("Certificado");
            condicionesDePago = r.GetAttribute("CondicionesDePago");
            Decimales = XmlCfdi.Decimales(r, "SubTotal", 2);
            subTotal = XmlCfdi.LeerDecimal(r, "SubTotal");
            descuento = XmlCfdi.LeerDecimal(r, "Descuento");
            Moneda = r.GetAttribute("Moneda");
            TipoCambio = XmlCfdi.LeerDecimal(r, "TipoCambio");
            total = XmlCfdi.LeerDecimal(r, "Total");
            tipoDeComprobante = (TipoDeComprobante)Enum.Parse(typeof(TipoDeComprobante), r.GetAttribute("TipoDeComprobante"));
            metodoDePago = r.GetAttribute("MetodoPago");
            LugarExpedicion = r.GetAttribute("LugarExpedicion");
            Relacionados = new CfdiRelacionados();
            XmlElement e = XmlCfdi.Primero(r, NsCfdi, "CfdiRelacionados");
            if (e != null) Relacionados.TipoRelacion = e.GetAttribute("TipoRelacion");
            foreach (XmlElement u in XmlCfdi.Hijos(e, NsCfdi, "CfdiRelacionado"))
                Relacionados.AgregarCFDIRelacionado(new CfdiRelacionado { UUID = u.GetAttribute("UUID") });
            e = XmlCfdi.Primero(r, NsCfdi, "Emisor");
            Emisor = new Emisor { Rfc = e.GetAttribute("Rfc"), Nombre = e.GetAttribute("Nombre"), RegimenFiscal = e.GetAttribute("RegimenFiscal") };
            e = XmlCfdi.Primero(r, NsCfdi, "Receptor");
            Receptor = new Receptor { rfc = e.GetAttribute("Rfc"), nombre = e.GetAttribute("Nombre"), ResidenciaFiscal = e.GetAttribute("ResidenciaFiscal"), NumRegIdTrib = e.GetAttribute("NumRegIdTrib"), UsoCFDI = e.GetAttribute("UsoCFDI") };
            Conceptos.Clear();
            foreach (XmlElement c in XmlCfdi.Hijos(XmlCfdi.Primero(r, NsCfdi, "Conceptos"), NsCfdi, "Concepto"))
                Conceptos.Add(LeerConcepto(c));
            Impuestos = new Impuestos();
            e = XmlCfdi.Primero(r, NsCfdi, "Impuestos");
            if (e != null) Impuestos.totalImpuestosTrasladados = XmlCfdi.LeerDecimal(e, "TotalImpuestosTrasladados");
            foreach (XmlElement t in XmlCfdi.Hijos(XmlCfdi.Primero(e, NsCfdi, "Traslados"), NsCfdi, "Traslado"))
            {
                Traslado Tr = new Traslado();
                Tr.Decimales = XmlCfdi.Decimales(t, "Importe", 2);
                switch (t.GetAttribute("Impuesto"))
                {
                    case "002": Tr.impuesto = ImpuestosTrasladados.IVA; break;
                    case "003": Tr.impuesto = ImpuestosTrasladados.IEPS; break;
                    default: throw new Exception("Impuesto trasladado no soportado: " + t.GetAttribute("Impuesto"));
                }
                Tr.TipoFactor = t.GetAttribute("TipoFactor");
                Tr.TasaOCuota = XmlCfdi.LeerDecimal(t, "TasaOCuota");
                Tr.Importe = XmlCfdi.LeerDecimal(t, "Importe");
                Impuestos.AgregarTraslado(Tr);
            }
            // Complementos reconstruidos con la fábrica
            Complementos.Clear();
            firmaCrearComplemento Fabrica = CrearComplemento ?? new firmaCrearComplemento(complementos.FabricaComplementos.CrearComplemento);
            foreach (XmlElement cm in XmlCfdi.Hijos(r, NsCfdi, "Complemento"))
                foreach (XmlNode n in cm.ChildNodes)
                {
                    XmlElement h = n as XmlElement;
                    if (h == null) continue;
                    // Global: su espacio de nombres venía declarado fuera del elemento
                    bool Global = !h.HasAttribute(h.Prefix.Length == 0 ? "xmlns" : "xmlns:" + h.Prefix);
                    AgregarComplemento(Fabrica(h.NamespaceURI, XmlCfdi.Escribir(h, true)), Global);
                }
            // La addenda se conserva como texto
            StringBuilder sb = new StringBuilder();
            e = XmlCfdi.Primero(r, NsCfdi, "Addenda");
            if (e != null)
                foreach (XmlNode n in e.ChildNodes) sb.Append(XmlCfdi.Escribir(n, true));
            Addenda = sb.ToString();
        }

        private static Concepto LeerConcepto(XmlElement e)
        {
            Concepto c = new Concepto();
            c.Decimales = XmlCfdi.Decimales(e, "Importe", 2);
            c.ClaveProdServ = e.GetAttribute("ClaveProdServ");
            c.noIdentificacion = e.GetAttribute("NoIdentificacion");
            c.cantidad = XmlCfdi.LeerDecimal(e, "Cantidad");
            c.ClaveUnidad = e.GetAttribute("ClaveUnidad");
            c.unidad = e.GetAttribute("Unidad");
            c.descripcion = e.GetAttribute("Descripcion");
            c.valorUnitario = XmlCfdi.LeerDecimal(e, "ValorUnitario");
            c.importe = XmlCfdi.LeerDecimal(e, "Importe");
            c.Descuento = XmlCfdi.LeerDecimal(e, "Descuento");
            ConceptoTraslados Lista = new ConceptoTraslados();
            foreach (XmlElement t in XmlCfdi.Hijos(XmlCfdi.Primero(XmlCfdi.Primero(e, NsCfdi, "Impuestos"), NsCfdi, "Traslados"), NsCfdi, "Traslado"))
            {
                ConceptoTraslado Tr = new ConceptoTraslado();
                Tr.Decimales = XmlCfdi.Decimales(t, "Base", 2);
                Tr.Base = XmlCfdi.LeerDecimal(t, "Base");
                Tr.Impuesto = t.GetAttribute("Impuesto");
                Tr.TipoFactor = t.GetAttribute("TipoFactor");
                Tr.TasaOCuota = XmlCfdi.LeerDecimal(t, "TasaOCuota");
                Tr.Importe = XmlCfdi.LeerDecimal(t, "Importe");
                Lista.AddTraslado(Tr);
            }
            c.Impuestos.AddTraslados(Lista);
            foreach (XmlElement a in XmlCfdi.Hijos(e, NsCfdi, "InformacionAduanera"))
                c.AgregarInformacionAduanera(new InformacionAduanera { NumeroPedimento = a.GetAttribute("NumeroPedimento") });
            return c;
        }

        /// <summary>
        /// Sella el comprobante: cadena original por XSLT, firmada RSA-SHA256 con la llave privada del certificado
        /// </summary>
        public static void sellarEmisor(infoCer Certificado, CFDI Documento, OriginalStringsGeneratingMethod Metodo)
        {
            if (Certificado == null || Certificado.LlavePrivada == null)
                throw new Exception("No se ha cargado el certificado con su llave privada.");
            byte[] Cadena = Encoding.UTF8.GetBytes(CadenaOriginal(Documento.XML()));
            ISigner Firma = SignerUtilities.GetSigner("SHA256withRSA");
            Firma.Init(true, Certificado.LlavePrivada);
            Firma.BlockUpdate(Cadena, 0, Cadena.Length);
            Documento.sello = Convert.ToBase64String(Firma.GenerateSignature());
        }

        /// <summary>
        /// Cadena original del texto XML con el XSLT de SAT_XSLT_Path
        /// </summary>
        internal static string CadenaOriginal(string Xml)
        {
            if (string.IsNullOrEmpty(SAT_XSLT_Path) || !File.Exists(SAT_XSLT_Path))
                throw new Exception("No existe el XSLT de la cadena original: " + SAT_XSLT_Path);
            XslCompiledTransform Xslt = new XslCompiledTransform();
            Xslt.Load(Path.GetFullPath(SAT_XSLT_Path));
            using (XmlReader Lector = XmlReader.Create(new StringReader(Xml)))
            using (StringWriter Cadena = new StringWriter())
            {
                Xslt.Transform(Lector, null, Cadena);
                return Cadena.ToString();
            }
        }

        /// <summary>
        /// Contenido (XML interior) del nodo Addenda; vacío si no tiene
        /// </summary>
        public static string ObtenerAddenda(string Xml)
        {
            StringBuilder sb = new StringBuilder();
            XmlElement a = XmlCfdi.Primero(XmlCfdi.Cargar(Xml).DocumentElement, NsCfdi, "Addenda");
            if (a != null)
                foreach (XmlNode n in a.ChildNodes) sb.Append(XmlCfdi.Escribir(n, true));
            return sb.ToString();
        }

        /// <summary>
        /// Quita el nodo Addenda del texto XML
        /// </summary>
        public static string QuitarAddenda(string Xml)
        {
            return EstablecerAddenda(Xml, "");
        }

        /// <summary>
        /// Pone (o sustituye) el nodo Addenda con el contenido dado; vacío lo quita
        /// </summary>
        public static string EstablecerAddenda(string Xml, string XmlAddenda)
        {
            XmlDocument doc = XmlCfdi.Cargar(Xml);
            XmlElement r = doc.DocumentElement;
            foreach (XmlElement a in XmlCfdi.Hijos(r, NsCfdi, "Addenda")) r.RemoveChild(a);
            if (!string.IsNullOrWhiteSpace(XmlAddenda))
            {
                XmlElement a = doc.CreateElement(r.Prefix, "Addenda", NsCfdi);
                r.AppendChild(a);
                a.InnerXml = XmlAddenda;
            }
            return XmlCfdi.Declaracion + XmlCfdi.Escribir(r, false);
        }
    }
}
