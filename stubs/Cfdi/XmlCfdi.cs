// Sustituto (stand-in) de la biblioteca de documentos CFDI 3.3: utilerías internas para escribir y leer el XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace talnoza.cfdi.v33
{
    /// <summary>
    /// Utilerías internas del XML. El texto se escribe a mano para que cada '|' quede como "&amp;#124;"
    /// (la biblioteca ya entrega el texto "&amp;#124;" en lugar de '|'; se toma como el mismo carácter).
    /// </summary>
    internal static class XmlCfdi
    {
        internal const string NsXmlns = "http://www.w3.org/2000/xmlns/";
        internal const string Declaracion = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

        /// <summary>
        /// Carga un texto XML conservando los espacios
        /// </summary>
        internal static XmlDocument Cargar(string xml)
        {
            XmlDocument d = new XmlDocument();
            d.PreserveWhitespace = true;
            d.LoadXml(xml);
            return d;
        }

        /// <summary>
        /// Declara un prefijo (vacío: espacio de nombres por omisión) en el elemento
        /// </summary>
        internal static void Declarar(XmlElement e, string Prefijo, string Ns)
        {
            XmlAttribute a = e.OwnerDocument.CreateAttribute(Prefijo.Length == 0 ? "xmlns" : "xmlns:" + Prefijo, NsXmlns);
            a.Value = Ns;
            e.Attributes.Append(a);
        }

        /// <summary>
        /// Agrega un atributo; los opcionales vacíos no se escriben
        /// </summary>
        internal static void Atributo(XmlElement e, string Nombre, string Valor, bool Requerido = false)
        {
            if (!Requerido && string.IsNullOrEmpty(Valor)) return;
            e.SetAttribute(Nombre, (Valor ?? "").Replace("&#124;", "|"));
        }

        /// <summary>
        /// Crea un elemento hijo con el prefijo y espacio de nombres del padre
        /// </summary>
        internal static XmlElement Hijo(XmlElement Padre, string Nombre)
        {
            XmlElement e = Padre.OwnerDocument.CreateElement(Padre.Prefix, Nombre, Padre.NamespaceURI);
            Padre.AppendChild(e);
            return e;
        }

        internal static string Importe(decimal Valor, int Decimales)
        {
            return Valor.ToString("F" + Decimales, CultureInfo.InvariantCulture);
        }

        internal static string Numero(decimal Valor)
        {
            return Valor.ToString(CultureInfo.InvariantCulture);
        }

        internal static string Fecha(DateTime Valor)
        {
            return Valor.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        internal static decimal LeerDecimal(XmlElement e, string Nombre)
        {
            string s = e.GetAttribute(Nombre);
            return s.Length == 0 ? 0m : decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        internal static DateTime LeerFecha(XmlElement e, string Nombre)
        {
            return DateTime.Parse(e.GetAttribute(Nombre), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Decimales con que viene escrito un importe (los que tenga el atributo; Defecto si no existe)
        /// </summary>
        internal static int Decimales(XmlElement e, string Nombre, int Defecto)
        {
            string s = e.GetAttribute(Nombre);
            if (s.Length == 0) return Defecto;
            int p = s.IndexOf('.');
            return p < 0 ? 0 : s.Length - p - 1;
        }

        /// <summary>
        /// Elementos hijos con el nombre local y espacio de nombres indicados
        /// </summary>
        internal static List<XmlElement> Hijos(XmlElement e, string Ns, string Nombre)
        {
            List<XmlElement> l = new List<XmlElement>();
            if (e == null) return l;
            foreach (XmlNode n in e.ChildNodes)
                if (n is XmlElement && n.LocalName == Nombre && n.NamespaceURI == Ns) l.Add((XmlElement)n);
            return l;
        }

        internal static XmlElement Primero(XmlElement e, string Ns, string Nombre)
        {
            List<XmlElement> l = Hijos(e, Ns, Nombre);
            return l.Count > 0 ? l[0] : null;
        }

        /// <summary>
        /// Texto XML de un nodo. Autonomo: declara en su raíz los espacios de nombres que usa y que
        /// venían declarados fuera de él (para poder leerlo por separado).
        /// </summary>
        internal static string Escribir(XmlNode Nodo, bool Autonomo)
        {
            StringBuilder sb = new StringBuilder();
            Escribir(sb, Nodo, Autonomo && Nodo is XmlElement ? Faltantes((XmlElement)Nodo) : null);
            return sb.ToString();
        }

        private static void Escribir(StringBuilder sb, XmlNode n, Dictionary<string, string> Extra)
        {
            switch (n.NodeType)
            {
                case XmlNodeType.Element:
                    sb.Append('<').Append(n.Name);
                    if (Extra != null)
                        foreach (KeyValuePair<string, string> d in Extra)
                            sb.Append(d.Key.Length == 0 ? " xmlns" : " xmlns:" + d.Key).Append("=\"").Append(Escapar(d.Value, true)).Append('"');
                    foreach (XmlAttribute a in n.Attributes)
                        sb.Append(' ').Append(a.Name).Append("=\"").Append(Escapar(a.Value, true)).Append('"');
                    if (!n.HasChildNodes)
                    {
                        sb.Append("/>");
                        break;
                    }
                    sb.Append('>');
                    foreach (XmlNode h in n.ChildNodes) Escribir(sb, h, null);
                    sb.Append("</").Append(n.Name).Append('>');
                    break;
                case XmlNodeType.Text:
                case XmlNodeType.Whitespace:
                case XmlNodeType.SignificantWhitespace:
                    sb.Append(Escapar(n.Value, false));
                    break;
                case XmlNodeType.CDATA:
                    sb.Append("<![CDATA[").Append(n.Value).Append("]]>");
                    break;
                case XmlNodeType.Comment:
                    sb.Append("<!--").Append(n.Value).Append("-->");
                    break;
                case XmlNodeType.ProcessingInstruction:
                    sb.Append("<?").Append(n.Name).Append(' ').Append(n.Value).Append("?>");
                    break;
            }
        }

        /// <summary>
        /// Escapa el texto: '&amp;', '&lt;', '&gt;', comillas y saltos en atributos, y '|' como "&amp;#124;"
        /// </summary>
        private static string Escapar(string s, bool EnAtributo)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '|': sb.Append("&#124;"); break;
                    case '\r': sb.Append("&#13;"); break;
                    case '"': sb.Append(EnAtributo ? "&quot;" : "\""); break;
                    case '\n': sb.Append(EnAtributo ? "&#10;" : "\n"); break;
                    case '\t': sb.Append(EnAtributo ? "&#9;" : "\t"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Prefijos usados dentro del elemento que no se declaran dentro de él
        /// </summary>
        private static Dictionary<string, string> Faltantes(XmlElement Raiz)
        {
            Dictionary<string, string> Usados = new Dictionary<string, string>();
            HashSet<string> Declarados = new HashSet<string>();
            Recorrer(Raiz, Usados, Declarados);
            foreach (string p in Declarados) Usados.Remove(p);
            return Usados;
        }

        private static void Recorrer(XmlElement e, Dictionary<string, string> Usados, HashSet<string> Declarados)
        {
            if (e.NamespaceURI.Length > 0 && !Usados.ContainsKey(e.Prefix)) Usados.Add(e.Prefix, e.NamespaceURI);
            foreach (XmlAttribute a in e.Attributes)
            {
                if (a.NamespaceURI == NsXmlns) Declarados.Add(a.Prefix == "xmlns" ? a.LocalName : "");
                else if (a.Prefix.Length > 0 && a.Prefix != "xml" && !Usados.ContainsKey(a.Prefix)) Usados.Add(a.Prefix, a.NamespaceURI);
            }
            foreach (XmlNode n in e.ChildNodes)
                if (n is XmlElement) Recorrer((XmlElement)n, Usados, Declarados);
        }
    }
}
