// Sustituto (stand-in) de la biblioteca de documentos CFDI 3.3: diálogo para capturar o quitar el complemento
// de un comprobante (espacio de nombres y XML).
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace talnoza.cfdi.v33.complementos.ui
{
    /// <summary>
    /// Complemento como espacio de nombres y texto XML
    /// </summary>
    public class infoComplemento
    {
        public infoComplemento(string ns, string xml)
        {
            this.ns = ns;
            this.xml = xml;
        }
        public string ns { get; set; }
        public string xml { get; set; }
    }

    /// <summary>
    /// Administración del complemento: Aceptar lo guarda, Quitar complemento lo deja en null
    /// </summary>
    public class Administracion
    {
        public infoComplemento Complemento { get; set; }
        /// <summary>
        /// Token de consulta que entrega la biblioteca (aquí no se usa)
        /// </summary>
        public string tokenInfo { get; set; }

        /// <summary>
        /// Muestra el diálogo; regresa verdadero si se aceptó o se quitó el complemento
        /// </summary>
        public bool Mostrar(bool SoloLectura)
        {
            using (Form f = new Form())
            {
                f.Text = "Complemento del CFDI";
                f.ClientSize = new Size(600, 420);
                f.StartPosition = FormStartPosition.CenterParent;
                f.MinimizeBox = false;
                f.MaximizeBox = false;
                Label lNs = new Label { Text = "Espacio de nombres:", Location = new Point(10, 12), AutoSize = true };
                TextBox txtNs = new TextBox { Location = new Point(10, 32), Width = 580, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, ReadOnly = SoloLectura };
                Label lXml = new Label { Text = "XML del complemento:", Location = new Point(10, 62), AutoSize = true };
                TextBox txtXml = new TextBox { Location = new Point(10, 82), Size = new Size(580, 290), Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, ReadOnly = SoloLectura };
                Button btnAceptar = new Button { Text = "Aceptar", Location = new Point(270, 384), Width = 90, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Enabled = !SoloLectura };
                Button btnQuitar = new Button { Text = "Quitar complemento", Location = new Point(370, 384), Width = 125, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Enabled = !SoloLectura };
                Button btnCancelar = new Button { Text = "Cancelar", Location = new Point(505, 384), Width = 85, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
                f.Controls.AddRange(new Control[] { lNs, txtNs, lXml, txtXml, btnAceptar, btnQuitar, btnCancelar });
                f.CancelButton = btnCancelar;
                if (Complemento != null)
                {
                    txtNs.Text = Complemento.ns;
                    txtXml.Text = Complemento.xml;
                }
                infoComplemento Resultado = Complemento;
                btnAceptar.Click += (s, e) =>
                {
                    // El XML debe estar bien formado; sin espacio de nombres se toma el del elemento
                    XmlElement r;
                    try
                    {
                        XmlDocument d = new XmlDocument();
                        d.LoadXml(txtXml.Text);
                        r = d.DocumentElement;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("El XML del complemento no es válido: " + ex.Message, f.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    if (txtNs.Text.Trim().Length == 0) txtNs.Text = r.NamespaceURI;
                    if (txtNs.Text.Trim() != r.NamespaceURI)
                    {
                        MessageBox.Show("El espacio de nombres no corresponde al del elemento del complemento.", f.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    Resultado = new infoComplemento(r.NamespaceURI, txtXml.Text);
                    f.DialogResult = DialogResult.OK;
                };
                btnQuitar.Click += (s, e) =>
                {
                    Resultado = null;
                    f.DialogResult = DialogResult.OK;
                };
                if (f.ShowDialog() != DialogResult.OK) return false;
                Complemento = Resultado;
                return true;
            }
        }
    }
}
