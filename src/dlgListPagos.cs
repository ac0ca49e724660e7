using System;
using System.Windows.Forms;

namespace talnoza.genCFDI33
{
    /// <summary>
    /// Form utilizado para seleccionar el pago a timbrar cuando la venta
    /// tiene varios pagos aplicados
    /// </summary>
    public partial class dlgListPagos : Form
    {
        /// <summary> Contiene el PkAplCxc del pago seleccionado </summary>
        public int RowSelId;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public dlgListPagos()
        {
            InitializeComponent();
            // El llamador asigna el DataSource y oculta columnas antes de mostrar el form. Mono
            // vuelve a generar las columnas (todas visibles) cuando se crea el handle del grid,
            // por eso el handle se crea aquí, antes de que se asigne el DataSource.
            IntPtr hGrid = dgvData.Handle;
        }

        /// <summary>
        /// Responde al botón Aceptar del form
        /// </summary>
        private void btnAceptar_Click(object sender, EventArgs e)
        {
            if (dgvData.SelectedRows.Count == 0)
            {
                Utils.Advertencia(MsgSinSeleccion);
                dgvData.Focus();
                return;
            }
            TomarSeleccion(dgvData.SelectedRows[0]);
            this.DialogResult = DialogResult.OK;
        }

        /// <summary> Mensaje cuando no se ha seleccionado ningún renglón </summary>
        protected string MsgSinSeleccion = "Es necesario seleccione el pago a timbrar.";

        /// <summary>
        /// Toma la clave del renglón seleccionado
        /// </summary>
        protected virtual void TomarSeleccion(DataGridViewRow fila)
        {
            RowSelId = Convert.ToInt32(fila.Cells["PkAplCxc"].Value);
        }

        /// <summary>
        /// Responde al botón cancelar del form
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
