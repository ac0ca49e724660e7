// Sustituto (stand-in) de la biblioteca de addendas del CFDI: addenda de notas y etiquetas, y la addenda
// personalizada por cliente (aquí no hay ninguna configurada).
using System.Collections.Generic;
using System.Xml;
using talnoza.cfdi.v33;

namespace talnoza.cfdi.addenda
{
    /// <summary>
    /// Addenda con las notas del documento y una lista de etiquetas
    /// </summary>
    public class addenda
    {
        internal const string Ns = "urn:cfdi:addenda";

        public string notas { get; set; }
        public List<addendaEtiqueta> etiqueta { get; private set; } = new List<addendaEtiqueta>();

        /// <summary>
        /// Texto XML de la addenda, tal como lo recibe CFDI.AgregarAddenda
        /// </summary>
        public static string GetElementCFDI(addenda Addenda)
        {
            XmlDocument d = new XmlDocument();
            XmlElement r = d.CreateElement("addenda", Ns);
            d.AppendChild(r);
            XmlCfdi.Declarar(r, "", Ns);
            XmlCfdi.Atributo(r, "notas", Addenda.notas);
            foreach (addendaEtiqueta e in Addenda.etiqueta)
            {
                XmlElement x = XmlCfdi.Hijo(r, "etiqueta");
                XmlCfdi.Atributo(x, "id", e.id);
                XmlCfdi.Atributo(x, "titulo", e.titulo);
                XmlCfdi.Atributo(x, "valor", e.valor);
                XmlCfdi.Atributo(x, "valor2", e.valor2);
                XmlCfdi.Atributo(x, "valor3", e.valor3);
            }
            return XmlCfdi.Escribir(r, false);
        }
    }

    public class addendaEtiqueta
    {
        public string id { get; set; }
        public string titulo { get; set; }
        public string valor { get; set; }
        public string valor2 { get; set; }
        public string valor3 { get; set; }
    }
}

namespace talnoza.cfdi.addenda.r5
{
    /// <summary>
    /// Addenda personalizada por cliente
    /// </summary>
    public static class Addendar5
    {
        /// <summary>
        /// Sin addendas de cliente configuradas: regresa la addenda que recibe
        /// </summary>
        public static string GenerarAddenda(string RfcEmisor, string RfcReceptor, string Serie, string CnnQName, int PkDocumento, string XmlAddenda)
        {
            return XmlAddenda;
        }
    }
}
