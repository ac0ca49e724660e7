// Sustituto (stand-in) de la biblioteca de documentos CFDI 3.3: catálogo de monedas del SAT (sólo las que usa
// la biblioteca).
using System;

namespace talnoza.cfdi.v33.cat
{
    /// <summary>
    /// Moneda del catálogo con sus decimales
    /// </summary>
    public class Moneda
    {
        private static readonly Moneda[] Catalogo =
        {
            new Moneda("MXN", "Peso Mexicano", 2),
            new Moneda("USD", "Dolar americano", 2),
            new Moneda("EUR", "Euro", 2),
            new Moneda("XXX", "Los códigos asignados para las transacciones en que intervenga ninguna moneda", 0)
        };

        private Moneda(string Clave, string Descripcion, int Decimales)
        {
            this.Clave = Clave;
            this.Descripcion = Descripcion;
            this.Decimales = Decimales;
        }

        public string Clave { get; private set; }
        public string Descripcion { get; private set; }
        public int Decimales { get; private set; }

        /// <summary>
        /// Regresa la moneda de la clave; si no existe en el catálogo lanza excepción
        /// </summary>
        public static Moneda Validar(string Clave)
        {
            foreach (Moneda m in Catalogo)
                if (string.Equals(m.Clave, (Clave ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) return m;
            throw new Exception(string.Format("La moneda '{0}' no existe en el catálogo del SAT.", Clave));
        }
    }
}
