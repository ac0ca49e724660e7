using System;
using System.Windows.Forms;

namespace talnoza.genCFDI33
{
    /// <summary>
    /// Form utilizado para capturar los correos electrónicos a los que se
    /// enviará el CFDI
    /// </summary>
    public partial class dlgMails : Form
    {
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public dlgMails()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Responde al botón Aceptar del form
        /// </summary>
        private void btnAceptar_Click(object sender, EventArgs e)
        {
            // Los correos van separados por ';', así que un texto con solo separadores
            // o espacios cuenta como vacío.
            if (txtMails.Text.Replace(";", "").Trim().Length == 0)
            {
                Utils.Advertencia("Es necesario indique al menos un correo electrónico.");
                txtMails.Focus();
                txtMails.SelectAll();
                return;
            }
            this.DialogResult = DialogResult.OK;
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
