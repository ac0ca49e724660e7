// Sustituto (stand-in) de la biblioteca de documentos CFDI 3.3: complementos (base, timbre fiscal digital,
// recepción de pagos 1.0, genérico) y la fábrica que los reconstruye desde su XML.
using System;
using System.Collections.Generic;
using System.Xml;

namespace talnoza.cfdi.v33
{
    /// <summary>
    /// Complemento del comprobante
    /// </summary>
    public abstract class Complemento
    {
        public abstract string Namespace { get; }
        /// <summary>
        /// Verdadero: el espacio de nombres se declara en la raíz del comprobante
        /// </summary>
        public bool SetGlobalNameSpace { get; set; } = true;
        /// <summary>
        /// Texto XML del complemento (con la declaración de su espacio de nombres)
        /// </summary>
        public abstract string XML();
    }

    /// <summary>
    /// Timbre fiscal digital 1.1 leído del comprobante timbrado; se conserva su XML tal cual
    /// </summary>
    public class TimbreFiscalDigital : Complemento
    {
        internal const string Ns = "http://www.sat.gob.mx/TimbreFiscalDigital";
        private readonly string Xml;

        internal TimbreFiscalDigital(string Xml)
        {
            XmlElement e = XmlCfdi.Cargar(Xml).DocumentElement;
            UUID = e.GetAttribute("UUID");
            FechaTimbrado = XmlCfdi.LeerFecha(e, "FechaTimbrado");
            SelloCFD = e.GetAttribute("SelloCFD");
            NoCertificadoSAT = e.GetAttribute("NoCertificadoSAT");
            SelloSAT = e.GetAttribute("SelloSAT");
            this.Xml = Xml;
            SetGlobalNameSpace = false;
        }

        public string UUID { get; private set; }
        public DateTime FechaTimbrado { get; private set; }
        public string SelloCFD { get; private set; }
        public string NoCertificadoSAT { get; private set; }
        public string SelloSAT { get; private set; }
        public override string Namespace { get { return Ns; } }
        public override string XML() { return Xml; }
    }
}

namespace talnoza.cfdi.v33.complementos
{
    /// <summary>
    /// Complemento que no tiene clase propia: se conserva el XML dado
    /// </summary>
    internal class complementoGenerico : Complemento
    {
        private readonly string Ns;
        private readonly string Xml;
        internal complementoGenerico(string Ns, string Xml)
        {
            this.Ns = Ns;
            this.Xml = Xml;
        }
        public override string Namespace { get { return Ns; } }
        public override string XML() { return Xml; }
    }

    /// <summary>
    /// Reconstruye un complemento desde su espacio de nombres y su XML
    /// </summary>
    public static class FabricaComplementos
    {
        public static Complemento CrearComplemento(string ns, string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) throw new ArgumentException("El XML del complemento está vacío.");
            if (ns == complementoPago.Ns)
            {
                Complemento c = complementoPago.Leer(xml);
                if (c != null) return c;
            }
            if (ns == TimbreFiscalDigital.Ns) return new TimbreFiscalDigital(xml);
            return new complementoGenerico(ns, xml);
        }
    }

    /// <summary>
    /// Complemento para recepción de pagos 1.0 con un solo nodo Pago
    /// </summary>
    public class complementoPago : Complemento
    {
        internal const string Ns = "http://www.sat.gob.mx/Pagos";

        public ElementoPago ElementPago { get; private set; } = new ElementoPago();
        public override string Namespace { get { return Ns; } }

        public override string XML()
        {
            XmlDocument d = new XmlDocument();
            XmlElement r = d.CreateElement("pago10", "Pagos", Ns);
            d.AppendChild(r);
            XmlCfdi.Declarar(r, "pago10", Ns);
            XmlCfdi.Atributo(r, "Version", "1.0", true);
            XmlElement p = XmlCfdi.Hijo(r, "Pago");
            ElementoPago e = ElementPago;
            XmlCfdi.Atributo(p, "FechaPago", XmlCfdi.Fecha(e.FechaPago), true);
            XmlCfdi.Atributo(p, "FormaDePagoP", e.FormaDePagoP, true);
            XmlCfdi.Atributo(p, "MonedaP", e.MonedaP, true);
            if (e.TipoCambioP != 0) XmlCfdi.Atributo(p, "TipoCambioP", XmlCfdi.Numero(e.TipoCambioP));
            XmlCfdi.Atributo(p, "Monto", XmlCfdi.Numero(e.Monto), true);
            XmlCfdi.Atributo(p, "NumOperacion", e.NumOperacion);
            XmlCfdi.Atributo(p, "RfcEmisorCtaOrd", e.RfcEmisorCtaOrd);
            XmlCfdi.Atributo(p, "NomBancoOrdExt", e.NomBancoOrdExt);
            XmlCfdi.Atributo(p, "CtaOrdenante", e.CtaOrdenante);
            XmlCfdi.Atributo(p, "RfcEmisorCtaBen", e.RfcEmisorCtaBen);
            XmlCfdi.Atributo(p, "CtaBeneficiario", e.CtaBeneficiario);
            XmlCfdi.Atributo(p, "TipoCadPago", e.TipoCadPago);
            XmlCfdi.Atributo(p, "CertPago", e.CertPago);
            XmlCfdi.Atributo(p, "CadPago", e.CadPago);
            XmlCfdi.Atributo(p, "SelloPago", e.SelloPago);
            foreach (KeyValuePair<string, object> h in e.Childs)
            {
                DoctoRelacionado dr = (DoctoRelacionado)h.Value;
                XmlElement x = XmlCfdi.Hijo(p, "DoctoRelacionado");
                XmlCfdi.Atributo(x, "IdDocumento", dr.IdDocumento, true);
                XmlCfdi.Atributo(x, "Serie", dr.Serie);
                XmlCfdi.Atributo(x, "Folio", dr.Folio);
                XmlCfdi.Atributo(x, "MonedaDR", dr.MonedaDR, true);
                if (dr.TipoCambioDR != 0) XmlCfdi.Atributo(x, "TipoCambioDR", XmlCfdi.Numero(dr.TipoCambioDR));
                XmlCfdi.Atributo(x, "MetodoDePagoDR", dr.MetodoDePagoDR, true);
                if (dr.NumParcialidad > 0) XmlCfdi.Atributo(x, "NumParcialidad", dr.NumParcialidad.ToString());
                XmlCfdi.Atributo(x, "ImpSaldoAnt", XmlCfdi.Numero(dr.ImpSaldoAnt));
                XmlCfdi.Atributo(x, "ImpPagado", XmlCfdi.Numero(dr.ImpPagado));
                XmlCfdi.Atributo(x, "ImpSaldoInsoluto", XmlCfdi.Numero(dr.ImpSaldoInsoluto));
            }
            return XmlCfdi.Escribir(r, false);
        }

        /// <summary>
        /// Lee el complemento; null si no tiene la forma que esta clase escribe (un Pago con sus documentos)
        /// </summary>
        internal static complementoPago Leer(string xml)
        {
            XmlElement r = XmlCfdi.Cargar(xml).DocumentElement;
            List<XmlElement> Pagos = XmlCfdi.Hijos(r, Ns, "Pago");
            if (r.LocalName != "Pagos" || Pagos.Count != 1 || XmlCfdi.Primero(Pagos[0], Ns, "Impuestos") != null) return null;
            XmlElement p = Pagos[0];
            complementoPago c = new complementoPago();
            ElementoPago e = c.ElementPago;
            e.FechaPago = XmlCfdi.LeerFecha(p, "FechaPago");
            e.FormaDePagoP = p.GetAttribute("FormaDePagoP");
            e.MonedaP = p.GetAttribute("MonedaP");
            e.TipoCambioP = XmlCfdi.LeerDecimal(p, "TipoCambioP");
            e.Monto = XmlCfdi.LeerDecimal(p, "Monto");
            e.NumOperacion = p.GetAttribute("NumOperacion");
            e.RfcEmisorCtaOrd = p.GetAttribute("RfcEmisorCtaOrd");
            e.NomBancoOrdExt = p.GetAttribute("NomBancoOrdExt");
            e.CtaOrdenante = p.GetAttribute("CtaOrdenante");
            e.RfcEmisorCtaBen = p.GetAttribute("RfcEmisorCtaBen");
            e.CtaBeneficiario = p.GetAttribute("CtaBeneficiario");
            e.TipoCadPago = p.GetAttribute("TipoCadPago");
            e.CertPago = p.GetAttribute("CertPago");
            e.CadPago = p.GetAttribute("CadPago");
            e.SelloPago = p.GetAttribute("SelloPago");
            foreach (XmlElement x in XmlCfdi.Hijos(p, Ns, "DoctoRelacionado"))
            {
                DoctoRelacionado dr = new DoctoRelacionado();
                dr.IdDocumento = x.GetAttribute("IdDocumento");
                dr.Serie = x.GetAttribute("Serie");
                dr.Folio = x.GetAttribute("Folio");
                dr.MonedaDR = x.GetAttribute("MonedaDR");
                dr.TipoCambioDR = XmlCfdi.LeerDecimal(x, "TipoCambioDR");
                dr.MetodoDePagoDR = x.GetAttribute("MetodoDePagoDR");
                dr.NumParcialidad = (int)XmlCfdi.LeerDecimal(x, "NumParcialidad");
                dr.ImpSaldoAnt = XmlCfdi.LeerDecimal(x, "ImpSaldoAnt");
                dr.ImpPagado = XmlCfdi.LeerDecimal(x, "ImpPagado");
                dr.ImpSaldoInsoluto = XmlCfdi.LeerDecimal(x, "ImpSaldoInsoluto");
                e.Childs.Add("DoctoRelacionado", dr);
            }
            return c;
        }

        /// <summary>
        /// Nodo Pago. Los importes y tipos de cambio se escriben con los decimales que traen; TipoCambioP en 0 no se escribe.
        /// </summary>
        public class ElementoPago
        {
            public DateTime FechaPago { get; set; }
            public string FormaDePagoP { get; set; }
            public string MonedaP { get; set; }
            public decimal TipoCambioP { get; set; }
            public decimal Monto { get; set; }
            public string NumOperacion { get; set; }
            public string RfcEmisorCtaOrd { get; set; }
            public string NomBancoOrdExt { get; set; }
            public string CtaOrdenante { get; set; }
            public string RfcEmisorCtaBen { get; set; }
            public string CtaBeneficiario { get; set; }
            public string TipoCadPago { get; set; }
            public string CertPago { get; set; }
            public string CadPago { get; set; }
            public string SelloPago { get; set; }
            /// <summary>
            /// Nodos hijos del pago por nombre ("DoctoRelacionado")
            /// </summary>
            public Nodos Childs { get; private set; } = new Nodos();
        }

        public class Nodos : List<KeyValuePair<string, object>>
        {
            public void Add(string Nombre, object Nodo)
            {
                Add(new KeyValuePair<string, object>(Nombre, Nodo));
            }
        }

        /// <summary>
        /// Documento relacionado con el pago; TipoCambioDR en 0 y NumParcialidad en 0 no se escriben
        /// </summary>
        public class DoctoRelacionado
        {
            public string IdDocumento { get; set; }
            public string Serie { get; set; }
            public string Folio { get; set; }
            public string MonedaDR { get; set; }
            public decimal TipoCambioDR { get; set; }
            public string MetodoDePagoDR { get; set; }
            public int NumParcialidad { get; set; }
            public decimal ImpSaldoAnt { get; set; }
            public decimal ImpPagado { get; set; }
            public decimal ImpSaldoInsoluto { get; set; }
        }
    }
}
