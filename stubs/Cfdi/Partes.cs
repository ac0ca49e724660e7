// Sustituto (stand-in) de la biblioteca de documentos CFDI 3.3: partes del comprobante (emisor, receptor,
// relacionados, conceptos e impuestos), sólo con los miembros que usa la biblioteca.
using System.Collections.Generic;

namespace talnoza.cfdi.v33
{
    public enum TipoDeComprobante { I, E, T, N, P }

    /// <summary>
    /// Impuestos trasladados del resumen: IVA (002) e IEPS (003)
    /// </summary>
    public enum ImpuestosTrasladados { IVA, IEPS }

    public class Emisor
    {
        public string Rfc { get; set; }
        public string Nombre { get; set; }
        public string RegimenFiscal { get; set; }
    }

    public class Receptor
    {
        public string rfc { get; set; }
        public string nombre { get; set; }
        public string ResidenciaFiscal { get; set; }
        public string NumRegIdTrib { get; set; }
        public string UsoCFDI { get; set; }
    }

    public class CfdiRelacionado
    {
        public string UUID { get; set; }
    }

    /// <summary>
    /// CFDI relacionados; sólo se escriben si hay al menos uno
    /// </summary>
    public class CfdiRelacionados
    {
        internal readonly List<CfdiRelacionado> Lista = new List<CfdiRelacionado>();
        public string TipoRelacion { get; set; }
        public void AgregarCFDIRelacionado(CfdiRelacionado Relacionado)
        {
            Lista.Add(Relacionado);
        }
    }

    public class InformacionAduanera
    {
        public string NumeroPedimento { get; set; }
    }

    /// <summary>
    /// Traslado de un concepto. Importe y Base con Decimales; TasaOCuota con 6 decimales.
    /// Con TipoFactor "Exento" no se escriben TasaOCuota ni Importe.
    /// </summary>
    public class ConceptoTraslado
    {
        public int Decimales { get; set; } = 2;
        public decimal Base { get; set; }
        public string Impuesto { get; set; }
        public string TipoFactor { get; set; }
        public decimal TasaOCuota { get; set; }
        public decimal Importe { get; set; }
    }

    /// <summary>
    /// Lista de traslados que se arma antes de pasarla al concepto
    /// </summary>
    public class ConceptoTraslados
    {
        internal readonly List<ConceptoTraslado> Lista = new List<ConceptoTraslado>();
        public void AddTraslado(ConceptoTraslado Traslado)
        {
            Lista.Add(Traslado);
        }
    }

    public class ConceptoImpuestos
    {
        internal readonly List<ConceptoTraslado> Traslados = new List<ConceptoTraslado>();
        /// <summary>
        /// Agrega los traslados de la lista que el concepto aún no tiene (la misma lista se pasa varias veces)
        /// </summary>
        public void AddTraslados(ConceptoTraslados Lista)
        {
            foreach (ConceptoTraslado t in Lista.Lista)
                if (!Traslados.Contains(t)) Traslados.Add(t);
        }
    }

    /// <summary>
    /// Concepto del comprobante; ValorUnitario, Importe y Descuento se escriben con Decimales
    /// </summary>
    public class Concepto
    {
        internal readonly List<InformacionAduanera> Aduanas = new List<InformacionAduanera>();
        public int Decimales { get; set; } = 2;
        public string ClaveProdServ { get; set; }
        public string noIdentificacion { get; set; }
        public decimal cantidad { get; set; }
        public string ClaveUnidad { get; set; }
        public string unidad { get; set; }
        public string descripcion { get; set; }
        public decimal valorUnitario { get; set; }
        public decimal importe { get; set; }
        public decimal Descuento { get; set; }
        public ConceptoImpuestos Impuestos { get; } = new ConceptoImpuestos();
        public void AgregarInformacionAduanera(InformacionAduanera Informacion)
        {
            Aduanas.Add(Informacion);
        }
    }

    /// <summary>
    /// Traslado del resumen de impuestos del comprobante
    /// </summary>
    public class Traslado
    {
        public int Decimales { get; set; } = 2;
        public ImpuestosTrasladados impuesto { get; set; }
        public string TipoFactor { get; set; }
        public decimal TasaOCuota { get; set; }
        public decimal Importe { get; set; }
    }

    public class Impuestos
    {
        internal readonly List<Traslado> Traslados = new List<Traslado>();
        public decimal totalImpuestosTrasladados { get; set; }
        public void AgregarTraslado(Traslado Traslado)
        {
            Traslados.Add(Traslado);
        }
    }
}
