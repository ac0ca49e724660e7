using System;
using System.Windows.Forms;

namespace talnoza.genCFDI33
{
    /// <summary>
    /// Form utilizado para seleccionar el CFDI de pago a cancelar cuando la venta
    /// tiene varios pagos timbrados; es la misma lista de dlgListPagos
    /// </summary>
    public class dlgListPagosCancelacion : dlgListPagos
    {
        /// <summary> Contiene el Id (UUID) del pago seleccionado </summary>
        public new string RowSelId;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public dlgListPagosCancelacion()
        {
            this.Name = "dlgListPagosCancelacion";
            this.Text = "Pagos timbrados [CFDI 3.3]";
            this.label1.Text = "Seleccione el pago a cancelar:";
            MsgSinSeleccion = "Es necesario seleccione el pago a cancelar.";
        }

        protected override void TomarSeleccion(DataGridViewRow fila)
        {
            RowSelId = Convert.ToString(fila.Cells["Id"].Value);
        }
    }
}
