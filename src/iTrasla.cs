using System;

namespace talnoza.genCFDI33
{
    /// <summary>
    /// Esta clase almacena la información de un impuesto trasladado.
    /// </summary>
    public class iTrasla
    {
        public enum tipoiTrasla { iva, ieps };

        /// <summary>
        /// Obtiene o establece el tipo de traslado de un impuesto.
        /// </summary>
        public tipoiTrasla Tipo { get; set; }

        /// <summary>
        /// Obtiene o establece la tasa del impuesto en formato decimal.
        /// </summary>
        public decimal Tasa { get; set; }

        /// <summary>
        /// Establece las propiedades Tipo y Tasa de acuerdo a una Clave de Impuesto dado el siguiente formato: Tipo|Tasa.
        /// Los valores para Tipo pueden ser: IVA e IEPS. La Tasa es la tasa del impuesto en formato decimal.
        /// </summary>
        /// <param name="Key">Clave del impuesto dado el formato Tipo|Tasa. Ejemplo IVA|0.15</param>
        public void analizaClave(string Key)
        {
            // The key is split on '|'. Only the exact, case-sensitive prefixes "IVA" and "IEPS"
            // are handled. Any other prefix leaves Tipo and Tasa unchanged.
            string[] Items = Key.Split('|');
            switch (Items[0])
            {
                case "IVA":
                    Tipo = tipoiTrasla.iva;
                    // The rate is always written with a dot, whatever the culture. For example,
                    // "IVA|0.16" gives Tipo iva and Tasa 0.16.
                    Tasa = Convert.ToDecimal(Items[1], System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "IEPS":
                    Tipo = tipoiTrasla.ieps;
                    Tasa = Convert.ToDecimal(Items[1], System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }
        }

    }
}
