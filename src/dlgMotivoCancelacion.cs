/*
 * Lets the user pick a cancellation reason from an array the caller supplies and, for reason key
 * "01", enter a replacement UUID. The combo box holds the MotivoCancelacion objects, so its Text
 * is each one's "clave, descripcion" string. Both handlers get the key back by taking that text up
 * to the first comma. On Aceptar, the key and the reference text go into the public properties and
 * DialogResult becomes OK for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace talnoza.genCFDI33
{
    class CboItm
    {
        public string Value;
        public string Display;
        /// <summary>
        /// Both arguments default to empty strings; ToString returns Display, so a list control
        /// shows Display and not Value.
        /// </summary>
        public CboItm(string pValue = "", string pDisplay = "") { Value = pValue; Display = pDisplay; }
        public override string ToString()
        {
            return Display;
        }
    }

    public class MotivoCancelacion
    {
        public MotivoCancelacion() { }

        public MotivoCancelacion(string c, string d)
        {
            this.clave = c;
            this.descripcion = d;
        }
        public string clave { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// The key is read back as the part before the first comma: clave "01" with descripcion "X"
        /// shows as "01, X", which yields "01".
        /// </summary>
        public override string ToString()
        {
            return clave+", "+descripcion;
        }
    }

    public partial class dlgMotivoCancelacionGen : Form
    {
        public string ClaveMotivoSeleccionado { get; set; }
        public string UUIDRelacionado { get; set; }
        MotivoCancelacion[] Motivos;
        public dlgMotivoCancelacionGen(MotivoCancelacion[] motivos)
        {
            this.Motivos = motivos;
            // InitializeComponent must run before AddRange because it creates cbxMotivos.
            InitializeComponent();
            cbxMotivos.Items.AddRange(this.Motivos);
        }
        private void btnMotivoAceptar_Click(object sender, EventArgs e)
        {
            string[] mClaveMotivo = cbxMotivos.Text.Split(',');
            string tmpCLaveMotivo = mClaveMotivo[0];
            // With nothing selected the drop-down text is empty, so the split yields one empty
            // element and this index check rejects it.
            if (cbxMotivos.SelectedIndex == -1)
            {
                MessageBox.Show("El campo motivo es requerido", "campo de llenado vacío", MessageBoxButtons.OK);
            }
            else if (tmpCLaveMotivo == "01" && string.IsNullOrEmpty(txtReferencia.Text))
            {
                MessageBox.Show("El campo Folio de sustitución es requerido", "campo de llenado vacío", MessageBoxButtons.OK);
            }
            else
            {
                this.ClaveMotivoSeleccionado = tmpCLaveMotivo;
                // For keys other than "01" the text box was cleared when that key was selected, so
                // this stores an empty string.
                this.UUIDRelacionado = txtReferencia.Text;
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }

        }

        private void cbxMotivos_SelectedIndexChanged(object sender, EventArgs e)
        {
            string[] mClaveMotivo = cbxMotivos.Text.Split(',');
            string tmpCLaveMotivo = mClaveMotivo[0];
            // Hiding the field also clears it, so a UUID typed for "01" is not returned under
            // another key.
            if (tmpCLaveMotivo == "01")
            {
                txtReferencia.Visible = true;
                lblTextUUIEDRef.Visible = true;
            }
            else
            {
                txtReferencia.Visible = false;
                lblTextUUIEDRef.Visible = false;
                txtReferencia.Text = "";

            }
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

    }
}
