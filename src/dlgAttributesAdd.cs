/*
 * A modal dialog that collects the extra CFDI 3.3 data for a voucher: the payment form key, the
 * CFDI use key, the payment conditions, the related documents and an optional complement. Before
 * showing the form, the caller sets CveFormaPago, CveUsoCfdi and IsNotaCredito and then calls
 * LoadCatalog. LoadCatalog fills the catalogs, preselects the keys that match, and removes one of
 * the two relation tabs. In credit-note mode, invoices are searched by date range or by reference
 * through Utils.QueryData, and chosen or typed UUIDs gather in listBoxrelacionados. Otherwise
 * UUIDs gather in lbxUUIDadd, tracked by p and flag. Aceptar validates the inputs in a fixed
 * order, copies the selections into the public fields and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

namespace talnoza.genCFDI33
{
    /// <summary>
    /// Form utilizado para configurar los atributos adicionales que se mostrarán
    /// en el CFDI
    /// </summary>
    public class dlgAttributesAdd : Form
    {
        /// <summary> Contiene la forma de pago </summary>
        public string CveFormaPago;
        /// <summary> Contiene el uso del CFDI </summary>
        public string CveUsoCfdi;

        /// <summary>
        /// Must be set before LoadCatalog: true keeps the "Relación de Documentos" tab and makes
        /// Aceptar demand related invoices, a relation type and a concept; false keeps the
        /// "Relacionar UUID" tab instead.
        /// </summary>
        public bool IsNotaCredito;
        public string IdSatRelacion;
        /// <summary>
        /// Output in credit-note mode only: the key of the item chosen in cboTRel, "01" or "03".
        /// </summary>
        public string TipoRelacion;
        /// <summary>
        /// Output outside credit-note mode, written by Aceptar only when flag is true: the key
        /// chosen in cboTipoRel.
        /// </summary>
        public string UUIDTipRel;

        /// <summary>
        /// Count of UUIDs in lbxUUIDadd and also the index where the next one is inserted. It is
        /// reset to 0 by LoadCatalog, raised by btnAddUUID_Click and lowered by btnRemove_Click.
        /// </summary>
        public int p;
        /// <summary>
        /// Output array that Aceptar fills with the keys of every entry in lbxUUIDadd, in list
        /// order.
        /// </summary>
        public string[] UUIDaRel;
        /// <summary>
        /// True while at least one UUID added through the "Relacionar UUID" tab remains in the
        /// list; Aceptar collects the UUID relation only when it is set.
        /// </summary>
        public bool flag;

        /// <summary>
        /// Output list of related UUIDs for a credit note, rebuilt from listBoxrelacionados each
        /// time Aceptar reaches that step.
        /// </summary>
        public List<string> relacionados;

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnAceptar;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        /// <summary>
        /// Public so the caller can prefill or read the payment conditions directly; Aceptar
        /// validates this text but copies it into no field.
        /// </summary>
        public System.Windows.Forms.TextBox txtConPago;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cboUsoCfdi;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cboFormaPago;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button btnFind;
        private System.Windows.Forms.TextBox txtRef;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnApli;
        private System.Windows.Forms.DateTimePicker dtFin;
        private System.Windows.Forms.DateTimePicker dtIni;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cboFacRel;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Public for the same reason: the credit-note concept is read from this box, since Aceptar
        /// only checks that it is not empty.
        /// </summary>
        public System.Windows.Forms.TextBox txtDesNC;
        private System.Windows.Forms.ComboBox cboTRel;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.ComboBox cboTipoRel;
        private System.Windows.Forms.Button btnAddUUID;
        private System.Windows.Forms.TextBox txtUUIDRel;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ListBox lbxUUIDadd;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btn_remove;
        private System.Windows.Forms.Button btn_agregartxt;
        private System.Windows.Forms.Button btn_agregarcmb;
        private System.Windows.Forms.TextBox txt_uuid;
        private System.Windows.Forms.ListBox listBoxrelacionados;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.Button button1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public dlgAttributesAdd()
        {
            // Creates every control, so it must run before anything else in the form touches them.
            InitializeComponent();
            this.Icon = talnoza.genCFDI33.Properties.Resources.CFDI2;
            // relacionados starts empty, and Aceptar fills it with the credit-note list.
            relacionados = new List<string>();
        }

        /// <summary>
        /// Responde al botón cancelar del form
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // On a form shown with ShowDialog, setting DialogResult closes the form, and
            // ShowDialog returns Cancel; none of the output fields are written.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Responde al botón Aceptar del form
        /// </summary>
        private void btnAceptar_Click(object sender, EventArgs e)
        {
            // Checks run in order: the General tab, then the credit-note data, then the UUID
            // relation. Each failure switches tab where needed, warns, focuses the field and
            // returns without setting DialogResult, so the dialog stays open.
            if (cboFormaPago.SelectedItem == null)
            {
                tabControl1.SelectedIndex = 0;
                Utils.Advertencia("Es necesario seleccione la forma de pago.");
                cboFormaPago.Focus();
                return;
            }
            // Only spaces are stripped before measuring, so "   " counts as empty. "30 días"
            // measures 7.
            if (txtConPago.Text.Replace (" ","").Length == 0) {
                tabControl1.SelectedIndex = 0;
                Utils.Advertencia ("Es necesario indique las condiciones de pago.");
                txtConPago.Focus ();
                txtConPago.SelectAll ();
                return;
            }
            // The 1000 limit is also measured without spaces, so a text of 1000 letters plus some
            // spaces still passes.
            if (txtConPago.Text.Replace (" ","").Length > 1000) {
                tabControl1.SelectedIndex = 0;
                Utils.Advertencia ("Las condiciones de pago debe contener un máximo de 1000 caracteres.");
                txtConPago.Focus ();
                txtConPago.SelectAll ();
                return;
            }
            if (cboUsoCfdi.SelectedItem == null)
            {
                tabControl1.SelectedIndex = 0;
                Utils.Advertencia("Es necesario seleccione el uso del cfdi.");
                cboUsoCfdi.Focus();
                return;
            }
            if (IsNotaCredito)
            {
                // Both add buttons of the credit-note tab feed this list, so at least one invoice
                // must have been picked from the search or typed in.
                if(listBoxrelacionados.Items.Count == 0)
                {
                    Utils.Advertencia("Es necesario que seleccione al menos una factura a la que se relaciona la nota de crédito.");
                    cboFacRel.Focus();
                    return;
                }
                else
                {
                    if (relacionados == null) {
                        relacionados = new List<string>();
                    }
                    // Un Aceptar rechazado pudo haberla llenado ya: se copia de nuevo.
                    relacionados.Clear();
                    // Every entry is a plain string, because both btn_agregarcmb_Click and
                    // btn_agregartxt_Click add raw UUID text rather than CboItm objects.
                    foreach (String str in listBoxrelacionados.Items)
                    {
                        relacionados.Add(str);
                    }
                }
                // LoadCatalog selects the first relation type, so this normally fails only if the
                // selection was cleared.
                if (cboTRel.SelectedItem == null) 
                {
                    tabControl1.SelectedIndex = 1;
                    Utils.Advertencia("Es necesario seleccione la un tipo de relación.");
                    cboTRel.Focus();
                    return;
                }
                else
                {
                    // A CboItm carries the catalog key in Value; the text shown to the user is
                    // only a label.
                    this.TipoRelacion = ((CboItm)cboTRel.SelectedItem).Value;
                }
                // Unlike the payment conditions, a concept made only of whitespace passes this
                // check.
                if (String.IsNullOrEmpty(txtDesNC.Text)){
                    tabControl1.SelectedIndex = 1;
                    Utils.Advertencia("Es necesario indique el concepto de la nota de crédito.");
                    txtDesNC.Focus();
                    return;
                }
            }

            if(flag == true)
            {
                // cboTipoRel is not a drop-down list, so typed text that matches no item leaves
                // SelectedItem null and lands here.
                if (cboTipoRel.SelectedItem == null)
                {
                    tabControl1.SelectedTab = tabPage3;
                    Utils.Advertencia("Es necesario seleccione el tipo de relación.");
                    cboTipoRel.Focus();
                    return;
                }
                UUIDTipRel = ((CboItm)cboTipoRel.SelectedItem).Value;
                // p turns from a count into the last index. With three UUIDs added, p is 3 and
                // becomes 2, and the loop copies items 2, 1 and 0 into an array of length 3.
                p--;
                UUIDaRel = new string[lbxUUIDadd.Items.Count];
                for (int i = p; i >= 0; i--)
                {
                    UUIDaRel[i] = ((CboItm)lbxUUIDadd.Items[i]).Value;
                }
            }

            // Both selections were checked for null at the start, so these casts read the chosen
            // keys.
            CveFormaPago = ((CboItm)cboFormaPago.SelectedItem).Value;
            CveUsoCfdi = ((CboItm)cboUsoCfdi.SelectedItem).Value;
            // Set last so that the dialog closes with OK only after every check passed and every
            // output field has been written.
            this.DialogResult = DialogResult.OK;

        }

        private void dlgAttributesAdd_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Loads into cboFacRel the invoices of the current client (Utils.ICliente) between the two
        /// picked dates. The combo is cleared first, so a failed search leaves it empty.
        /// </summary>
        private void btnApli_Click(object sender, EventArgs e)
        {
            try
            {
                //Limpio lo combo
                cboFacRel.Items.Clear();

                talnoza.Data.DataAccess.Parameters parametros = new talnoza.Data.DataAccess.Parameters ();
                // Dates are sent as yyyy-MM-dd text with the time part dropped, so both end days
                // count as whole days in the parameters.
                parametros.add("dtIni", dtIni.Value.ToString("yyyy-MM-dd"));
                parametros.add("dtFin", dtFin.Value.ToString("yyyy-MM-dd"));
                parametros.add("Cte", Utils.ICliente);
                // A null result, or one that is not a DataTable, becomes null through "as". The
                // check below turns that, or an empty table, into an exception that the catch
                // shows as a message box.
                using (DataTable dt = Utils.QueryData.datatable("EEF03074D926449C9AEBD6C678548856", parametros) as DataTable) {
                    string txtDetallePV = "";
                    if (dt == null || dt.Rows.Count == 0)
                        throw new Exception("No se encontro documentos relacionados al filtro establecido");

                    foreach (DataRow dr in dt.Rows)
                    {
                        // The visible label is the date as dd/MM/yyyy, then the reference, then
                        // Total in the current culture's currency format. The item's key is
                        // uf_FolioSAT, which btn_agregarcmb_Click later adds as the UUID.
                        txtDetallePV = string.Format("{0} {1} {2:C}", Convert.ToDateTime(dr["fecha"]).ToString("dd/MM/yyyy"), dr["referencia"], dr["Total"]);
                        cboFacRel.Items.Add(new CboItm(dr["uf_FolioSAT"].ToString(), txtDetallePV));
                        // Lets the UI repaint and handle input while long results are added row by
                        // row.
                        Application.DoEvents();
                    }
                    cboFacRel.Focus();
                    MessageBox.Show("Se encontraron " + dt.Rows.Count.ToString() + " coincidencias.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as btnApli_Click, but filtered by reference text and client, with the same
        /// labels and errors.
        /// </summary>
        private void btnFind_Click(object sender, EventArgs e)
        {
            try
            {
                //Limpio lo combo
                cboFacRel.Items.Clear();

                talnoza.Data.DataAccess.Parameters parametros = new talnoza.Data.DataAccess.Parameters ();
                // Spaces in the reference are replaced by '%', so "A 12" is sent as "A%12".
                parametros.add("Ref", txtRef.Text.Replace(" ", "%"));
                parametros.add("Cte", Utils.ICliente);
                using (DataTable dt = Utils.QueryData.datatable("B8EBC90784134B049248B3E4294AA712", parametros) as DataTable) {
                    string txtDetallePV = "";
                    if (dt == null || dt.Rows.Count == 0)
                        throw new Exception("No se encontro documentos relacionados al filtro establecido");

                    foreach (DataRow dr in dt.Rows)
                    {
                        txtDetallePV = string.Format("{0} {1} {2:C}", Convert.ToDateTime(dr["fecha"]).ToString("dd/MM/yyyy"), dr["referencia"], dr["Total"]);
                        cboFacRel.Items.Add(new CboItm(dr["uf_FolioSAT"].ToString(), txtDetallePV));
                        Application.DoEvents();
                    }
                    cboFacRel.Focus();
                    MessageBox.Show("Se encontraron " + dt.Rows.Count.ToString() + " coincidencias.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Carga los items de las formas de pago y uso del CFDI
        /// </summary>
        public void LoadCatalog()
        {
            // Must be called after CveFormaPago and CveUsoCfdi are set: both are lowered with
            // ToLower, which throws on null. It also brings the General tab to the front.
            tabControl1.SelectedIndex = 0;
            int i;

            //FormaPago
            cboFormaPago.Items.Clear();
            cboFormaPago.Items.Add(new CboItm("01", "Efectivo"));
            cboFormaPago.Items.Add(new CboItm("02", "Cheque nominativo"));
            cboFormaPago.Items.Add(new CboItm("03", "Transferencia electrónica de fondos"));
            cboFormaPago.Items.Add(new CboItm("04", "Tarjeta de crédito"));
            cboFormaPago.Items.Add(new CboItm("05", "Monedero electrónico"));
            cboFormaPago.Items.Add(new CboItm("06", "Dinero electrónico"));
            cboFormaPago.Items.Add(new CboItm("08", "Vales de despensa"));
            cboFormaPago.Items.Add(new CboItm("12", "Dación en pago"));
            cboFormaPago.Items.Add(new CboItm("13", "Pago por subrogación"));
            cboFormaPago.Items.Add(new CboItm("14", "Pago por consignación"));
            cboFormaPago.Items.Add(new CboItm("15", "Condonación"));
            cboFormaPago.Items.Add(new CboItm("17", "Compensación"));
            cboFormaPago.Items.Add(new CboItm("23", "Novación"));
            cboFormaPago.Items.Add(new CboItm("24", "Confusión"));
            cboFormaPago.Items.Add(new CboItm("25", "Remisión de deuda"));
            cboFormaPago.Items.Add(new CboItm("26", "Prescripción o caducidad"));
            cboFormaPago.Items.Add(new CboItm("27", "A satisfacción del acreedor"));
            cboFormaPago.Items.Add(new CboItm("28", "Tarjeta de débito"));
            cboFormaPago.Items.Add(new CboItm("29", "Tarjeta de servicios"));
            cboFormaPago.Items.Add(new CboItm("99", "Por definir"));

            // Preselects the payment form whose key matches CveFormaPago, ignoring case. If none
            // matches, nothing is selected and Aceptar asks the user to choose.
            foreach (CboItm item in cboFormaPago.Items)
            {
                if (item.Value.ToLower() == this.CveFormaPago.ToLower())
                {
                    cboFormaPago.SelectedItem = item;
                    break;
                }
            }

            // When GenCFDI.PedirAtributosAdicionales is false, the combo is locked on the
            // preselected payment form.
            cboFormaPago.Enabled = GenCFDI.PedirAtributosAdicionales;

            //Uso del CFDI
            cboUsoCfdi.Items.Clear();
            cboUsoCfdi.Items.Add(new CboItm("G01", "Adquisición de mercancias"));
            cboUsoCfdi.Items.Add(new CboItm("G02", "Devoluciones, descuentos o bonificaciones"));
            cboUsoCfdi.Items.Add(new CboItm("G03", "Gastos en general"));
            cboUsoCfdi.Items.Add(new CboItm("I01", "Construcciones"));
            cboUsoCfdi.Items.Add(new CboItm("I02", "Mobilario y equipo de oficina por inversiones"));
            cboUsoCfdi.Items.Add(new CboItm("I03", "Equipo de transporte"));
            cboUsoCfdi.Items.Add(new CboItm("I04", "Equipo de computo y accesorios"));
            cboUsoCfdi.Items.Add(new CboItm("I05", "Dados, troqueles, moldes, matrices y herramental"));
            cboUsoCfdi.Items.Add(new CboItm("I06", "Comunicaciones telefónicas"));
            cboUsoCfdi.Items.Add(new CboItm("I07", "Comunicaciones satelitales"));
            cboUsoCfdi.Items.Add(new CboItm("I08", "Otra maquinaria y equipo"));
            cboUsoCfdi.Items.Add(new CboItm("D01", "Honorarios médicos, dentales y gastos hospitalarios."));
            cboUsoCfdi.Items.Add(new CboItm("D02", "Gastos médicos por incapacidad o discapacidad"));
            cboUsoCfdi.Items.Add(new CboItm("D03", "Gastos funerales."));
            cboUsoCfdi.Items.Add(new CboItm("D04", "Donativos."));
            cboUsoCfdi.Items.Add(new CboItm("D05", "Intereses reales efectivamente pagados por créditos hipotecarios (casa habitación)."));
            cboUsoCfdi.Items.Add(new CboItm("D06", "Aportaciones voluntarias al SAR."));
            cboUsoCfdi.Items.Add(new CboItm("D07", "Primas por seguros de gastos médicos."));
            cboUsoCfdi.Items.Add(new CboItm("D08", "Gastos de transportación escolar obligatoria."));
            cboUsoCfdi.Items.Add(new CboItm("D09", "Depósitos en cuentas para el ahorro, primas que tengan como base planes de pensiones."));
            cboUsoCfdi.Items.Add(new CboItm("D10", "Pagos por servicios educativos (colegiaturas)"));
            cboUsoCfdi.Items.Add(new CboItm("P01", "Por definir"));

            // Same case-insensitive preselection, for the CFDI use.
            foreach (CboItm item in cboUsoCfdi.Items)
            {
                if (item.Value.ToLower() == this.CveUsoCfdi.ToLower())
                {
                    cboUsoCfdi.SelectedItem = item;
                    break;
                }
            }

            if (IsNotaCredito)
            {
                // Credit-note mode hides the free UUID tab and resets the search inputs, results
                // and relation types of the credit-note tab.
                tabControl1.TabPages.Remove(tabPage3);
                dtIni.Value = DateTime.Now;
                dtFin.Value = DateTime.Now;
                txtRef.Text = ""; 

                cboFacRel.Items.Clear();
                cboTRel.Items.Clear();
                cboTRel.Items.Add(new CboItm("01", "Nota de crédito de los documentos relacionados"));
                // SOLO NOTAS DE CRÉDITO
                cboTRel.Items.Add(new CboItm("03", "Devolución de mercancía sobre facturas o traslados previos"));
                // The first relation type is preselected, so Aceptar finds a value unless the user
                // clears it.
                cboTRel.SelectedIndex = 0;
            }
            else
            {
                // Outside credit-note mode the credit-note tab is hidden, and the UUID relation
                // state is reset: empty list, p at 0, flag false.
                tabControl1.TabPages.Remove(tabPage2);
                this.txtUUIDRel.Text = "";
                this.UUIDaRel = new string[lbxUUIDadd.Items.Count];
                this.p = 0;
                this.flag = false;
                this.lbxUUIDadd.Items.Clear();
                cboTipoRel.Items.Clear();
                cboTipoRel.Items.Add(new CboItm("01", "Nota de crédito de los documentos relacionados"));
                cboTipoRel.Items.Add(new CboItm("02", "Nota de débito de los documentos relacionados"));
                cboTipoRel.Items.Add(new CboItm("03", "Devolución de mercancía sobre facturas o traslados previos"));
                cboTipoRel.Items.Add(new CboItm("04", "Sustitución de los CFDI previos"));
                cboTipoRel.Items.Add(new CboItm("05", "Traslados de mercancias facturados previamente"));
                cboTipoRel.Items.Add(new CboItm("06", "Factura generada por los traslados previos"));
                cboTipoRel.Items.Add(new CboItm("07", "CFDI por aplicación de anticipo"));
                cboTipoRel.SelectedIndex = 0;
            }
        }

        private void dlgAttributesAdd_Shown(object sender, EventArgs e)
        {

        }

        private void btnAddUUID_Click(object sender, EventArgs e)
        {
            // A hyphenated UUID is 36 characters long, so any other length after removing spaces
            // is rejected. Empty text also fails here, with this message.
            if (txtUUIDRel.Text.Replace(" ", "").Length != 36)
            {
                tabControl1.SelectedTab = tabPage3;
                Utils.Advertencia("Debe ingresar un UUID válido. \n\rEjemplo: dummyf99e-4c12-4c56-b9ae-01a01273e4f");
                txtUUIDRel.Focus();
                txtUUIDRel.SelectAll();
                return;
            }
            if (txtUUIDRel.Text == "")
            {
                tabControl1.SelectedTab = tabPage3;
                Utils.Advertencia("Debe ingresar un UUID a agregar.");
                txtUUIDRel.Focus();
                txtUUIDRel.SelectAll();
                return;
            }

            // Scans the first p entries for an exact, case-sensitive match of the typed text. The
            // credit-note tab compares without case instead.
            for (int i = 0; i!=p; i++)
            {
                if (((CboItm)lbxUUIDadd.Items[i]).Value == txtUUIDRel.Text)
                {
                    tabControl1.SelectedTab = tabPage3;
                    Utils.Advertencia("El UUID que intenta ingresar ya ésta agregado a la lista.");
                    txtUUIDRel.Focus();
                    txtUUIDRel.SelectAll();
                    return;
                }
            }

            // Inserting at p appends to the end while p equals the list count; p then counts the
            // new entry and flag marks that a relation exists.
            lbxUUIDadd.Items.Insert(p, new CboItm(txtUUIDRel.Text, "UUID: " + txtUUIDRel.Text));
            p++;
            flag = true;
            txtUUIDRel.Clear();
        }

        /// <summary>
        /// Removes the selected UUID and lowers p to match. When the count reaches zero, flag is
        /// cleared so that Aceptar skips the UUID relation.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            if(lbxUUIDadd.SelectedItem == null)
            {
                tabControl1.SelectedTab = tabPage3;
                Utils.Advertencia("Debe seleccionar de la lista el UIID que desea quitar.");
                return;
            }
            else
            {
                lbxUUIDadd.Items.Remove(lbxUUIDadd.SelectedItem);
                p--;
                if (p == 0)
                {
                    flag = false;
                }
                txtUUIDRel.Focus();
            }
        }

        /// <summary>
        /// Adds the UUID key of the invoice chosen in the search results, as a plain string. A
        /// case-insensitive match against the list rejects duplicates.
        /// </summary>
        private void btn_agregarcmb_Click(object sender, EventArgs e)
        {
            if (cboFacRel.SelectedItem == null)
            {
                tabControl1.SelectedIndex = 1;
                Utils.Advertencia("Seleccione la factura a la que se relaciona la nota de crédito.");
                return;
            }
            else {
                foreach (String str in listBoxrelacionados.Items)
                {
                    if (((CboItm)cboFacRel.SelectedItem).Value.ToLower() == str.ToLower()) {
                        MessageBox.Show("El UUID ya está en la lista");
                        return;
                    }
                }
                listBoxrelacionados.Items.Add(((CboItm)cboFacRel.SelectedItem).Value);
                // Clears the typed-UUID box and focuses it, ready for a manual entry next.
                txt_uuid.Text = "";
                txt_uuid.Focus();
            }

        }

        /// <summary>
        /// Adds a UUID typed by hand. Only blank text is rejected; its format is not checked, and
        /// duplicates are found ignoring case.
        /// </summary>
        private void btn_agregartxt_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrWhiteSpace(txt_uuid.Text))
            {
                Utils.Advertencia("Escriba el UUID del CFDI a incluir en la lista de relacionados.");
                return;
            }
            else
            {
                foreach (String i in listBoxrelacionados.Items)
                {
                    if (i.ToLower() == txt_uuid.Text.ToLower())
                    {
                        Utils.Advertencia("El UUID ya está en la lista");
                        return;
                    }
                }
                listBoxrelacionados.Items.Add(txt_uuid.Text);
                txt_uuid.Text = "";
                txt_uuid.Focus();
            } 
        }

        /// <summary>
        /// Removes the selected related UUID by its index; with nothing selected, only a warning is
        /// shown.
        /// </summary>
        private void btn_remove_Click(object sender, EventArgs e)
        {
            if (listBoxrelacionados.SelectedItem == null)
            {
                Utils.Advertencia("Seleccione un elemento");
            }
            else
            {
                listBoxrelacionados.Items.RemoveAt(listBoxrelacionados.SelectedIndex);
            } 
        }        

        /// <summary>
        /// Configura o retorna el complemento asociado con el comprobante.
        /// </summary>
        public talnoza.cfdi.v33.Complemento Complemento { get; set; }

        /// <summary>
        /// Configura o retorna el token a utilizar para la consulta del padron de retenedores
        /// </summary>
        public string TokenInfo { get; set; }

        /// <summary>
        /// Administra el complemento del CFDI.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Passes the current complement, as its namespace and XML, to the complement manager,
            // or null when there is none. If the manager returns true, Complemento is rebuilt from
            // the returned namespace and XML, or cleared when none came back. Otherwise the
            // previous complement is kept.
            talnoza.cfdi.v33.complementos.ui.infoComplemento info = null;

            if (this.Complemento != null)
            {
                info = new talnoza.cfdi.v33.complementos.ui.infoComplemento(this.Complemento.Namespace, this.Complemento.XML());
            }

            talnoza.cfdi.v33.complementos.ui.Administracion form = new talnoza.cfdi.v33.complementos.ui.Administracion();
            form.Complemento = info;
            // The token is passed through unchanged, so TokenInfo should be set before this button
            // is used.
            form.tokenInfo = this.TokenInfo;

            if (form.Mostrar(false))
            {
                if (form.Complemento != null)
                    Complemento = talnoza.cfdi.v33.complementos.FabricaComplementos.CrearComplemento(form.Complemento.ns, form.Complemento.xml);
                else
                    Complemento = null;
            }
        }

        /// <summary>
        /// Standard form disposal: contained components are released only on an explicit dispose
        /// and only when the container exists.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds all four tabs (General, relation of documents, UUID relation and complement);
        /// LoadCatalog later removes either the second or the third tab. Every combo except
        /// cboTipoRel is a drop-down list, so only cboTipoRel accepts typed text.
        /// </summary>
        private void InitializeComponent() {
            this.panel1 = new System.Windows.Forms.Panel ();
            this.btnAceptar = new System.Windows.Forms.Button ();
            this.btnCancel = new System.Windows.Forms.Button ();
            this.tabControl1 = new System.Windows.Forms.TabControl ();
            this.tabPage1 = new System.Windows.Forms.TabPage ();
            this.txtConPago = new System.Windows.Forms.TextBox ();
            this.label3 = new System.Windows.Forms.Label ();
            this.cboUsoCfdi = new System.Windows.Forms.ComboBox ();
            this.label2 = new System.Windows.Forms.Label ();
            this.cboFormaPago = new System.Windows.Forms.ComboBox ();
            this.label1 = new System.Windows.Forms.Label ();
            this.tabPage2 = new System.Windows.Forms.TabPage ();
            this.btn_remove = new System.Windows.Forms.Button ();
            this.btn_agregartxt = new System.Windows.Forms.Button ();
            this.btn_agregarcmb = new System.Windows.Forms.Button ();
            this.txt_uuid = new System.Windows.Forms.TextBox ();
            this.listBoxrelacionados = new System.Windows.Forms.ListBox ();
            this.cboTRel = new System.Windows.Forms.ComboBox ();
            this.label9 = new System.Windows.Forms.Label ();
            this.txtDesNC = new System.Windows.Forms.TextBox ();
            this.label8 = new System.Windows.Forms.Label ();
            this.btnFind = new System.Windows.Forms.Button ();
            this.txtRef = new System.Windows.Forms.TextBox ();
            this.label7 = new System.Windows.Forms.Label ();
            this.btnApli = new System.Windows.Forms.Button ();
            this.dtFin = new System.Windows.Forms.DateTimePicker ();
            this.dtIni = new System.Windows.Forms.DateTimePicker ();
            this.label6 = new System.Windows.Forms.Label ();
            this.label5 = new System.Windows.Forms.Label ();
            this.cboFacRel = new System.Windows.Forms.ComboBox ();
            this.label4 = new System.Windows.Forms.Label ();
            this.tabPage3 = new System.Windows.Forms.TabPage ();
            this.btnRemove = new System.Windows.Forms.Button ();
            this.lbxUUIDadd = new System.Windows.Forms.ListBox ();
            this.label12 = new System.Windows.Forms.Label ();
            this.label11 = new System.Windows.Forms.Label ();
            this.cboTipoRel = new System.Windows.Forms.ComboBox ();
            this.btnAddUUID = new System.Windows.Forms.Button ();
            this.txtUUIDRel = new System.Windows.Forms.TextBox ();
            this.label10 = new System.Windows.Forms.Label ();
            this.tabPage4 = new System.Windows.Forms.TabPage ();
            this.button1 = new System.Windows.Forms.Button ();
            this.panel1.SuspendLayout ();
            this.tabControl1.SuspendLayout ();
            this.tabPage1.SuspendLayout ();
            this.tabPage2.SuspendLayout ();
            this.tabPage3.SuspendLayout ();
            this.tabPage4.SuspendLayout ();
            this.SuspendLayout ();
            //
            // panel1
            //
            this.panel1.Controls.Add (this.btnAceptar);
            this.panel1.Controls.Add (this.btnCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point (0, 389);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size (455, 53);
            this.panel1.TabIndex = 0;
            //
            // btnAceptar
            //
            this.btnAceptar.Location = new System.Drawing.Point (302, 10);
            this.btnAceptar.Name = "btnAceptar";
            this.btnAceptar.Size = new System.Drawing.Size (75, 31);
            this.btnAceptar.TabIndex = 0;
            this.btnAceptar.Text = "Aceptar";
            this.btnAceptar.UseVisualStyleBackColor = true;
            this.btnAceptar.Click += new System.EventHandler (this.btnAceptar_Click);
            //
            // btnCancel
            //
            this.btnCancel.Location = new System.Drawing.Point (377, 10);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size (75, 31);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancelar";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler (this.btnCancel_Click);
            //
            // tabControl1
            //
            this.tabControl1.Controls.Add (this.tabPage1);
            this.tabControl1.Controls.Add (this.tabPage2);
            this.tabControl1.Controls.Add (this.tabPage3);
            this.tabControl1.Controls.Add (this.tabPage4);
            this.tabControl1.Location = new System.Drawing.Point (8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size (440, 378);
            this.tabControl1.TabIndex = 0;
            //
            // tabPage1
            //
            this.tabPage1.Controls.Add (this.txtConPago);
            this.tabPage1.Controls.Add (this.label3);
            this.tabPage1.Controls.Add (this.cboUsoCfdi);
            this.tabPage1.Controls.Add (this.label2);
            this.tabPage1.Controls.Add (this.cboFormaPago);
            this.tabPage1.Controls.Add (this.label1);
            this.tabPage1.Location = new System.Drawing.Point (4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding (3);
            this.tabPage1.Size = new System.Drawing.Size (432, 352);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "General";
            this.tabPage1.UseVisualStyleBackColor = true;
            //
            // txtConPago
            //
            this.txtConPago.Location = new System.Drawing.Point (16, 120);
            this.txtConPago.Name = "txtConPago";
            this.txtConPago.Size = new System.Drawing.Size (400, 20);
            this.txtConPago.TabIndex = 1;
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point (16, 104);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size (107, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Condiciones de pago";
            //
            // cboUsoCfdi
            //
            this.cboUsoCfdi.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboUsoCfdi.FormattingEnabled = true;
            this.cboUsoCfdi.Location = new System.Drawing.Point (16, 200);
            this.cboUsoCfdi.Name = "cboUsoCfdi";
            this.cboUsoCfdi.Size = new System.Drawing.Size (400, 21);
            this.cboUsoCfdi.TabIndex = 2;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point (16, 184);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size (70, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Uso del CFDI";
            //
            // cboFormaPago
            //
            this.cboFormaPago.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFormaPago.FormattingEnabled = true;
            this.cboFormaPago.Location = new System.Drawing.Point (16, 40);
            this.cboFormaPago.Name = "cboFormaPago";
            this.cboFormaPago.Size = new System.Drawing.Size (400, 21);
            this.cboFormaPago.TabIndex = 0;
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point (16, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size (79, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Forma de Pago";
            //
            // tabPage2
            //
            this.tabPage2.Controls.Add (this.btn_remove);
            this.tabPage2.Controls.Add (this.btn_agregartxt);
            this.tabPage2.Controls.Add (this.btn_agregarcmb);
            this.tabPage2.Controls.Add (this.txt_uuid);
            this.tabPage2.Controls.Add (this.listBoxrelacionados);
            this.tabPage2.Controls.Add (this.cboTRel);
            this.tabPage2.Controls.Add (this.label9);
            this.tabPage2.Controls.Add (this.txtDesNC);
            this.tabPage2.Controls.Add (this.label8);
            this.tabPage2.Controls.Add (this.btnFind);
            this.tabPage2.Controls.Add (this.txtRef);
            this.tabPage2.Controls.Add (this.label7);
            this.tabPage2.Controls.Add (this.btnApli);
            this.tabPage2.Controls.Add (this.dtFin);
            this.tabPage2.Controls.Add (this.dtIni);
            this.tabPage2.Controls.Add (this.label6);
            this.tabPage2.Controls.Add (this.label5);
            this.tabPage2.Controls.Add (this.cboFacRel);
            this.tabPage2.Controls.Add (this.label4);
            this.tabPage2.Location = new System.Drawing.Point (4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding (3);
            this.tabPage2.Size = new System.Drawing.Size (432, 352);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Relación de Documentos";
            this.tabPage2.UseVisualStyleBackColor = true;
            //
            // btn_remove
            //
            this.btn_remove.Location = new System.Drawing.Point (336, 164);
            this.btn_remove.Name = "btn_remove";
            this.btn_remove.Size = new System.Drawing.Size (75, 23);
            this.btn_remove.TabIndex = 28;
            this.btn_remove.Text = "Quitar";
            this.btn_remove.UseVisualStyleBackColor = true;
            this.btn_remove.Click += new System.EventHandler (this.btn_remove_Click);
            //
            // btn_agregartxt
            //
            this.btn_agregartxt.Location = new System.Drawing.Point (334, 135);
            this.btn_agregartxt.Name = "btn_agregartxt";
            this.btn_agregartxt.Size = new System.Drawing.Size (75, 23);
            this.btn_agregartxt.TabIndex = 28;
            this.btn_agregartxt.Text = "Agregar";
            this.btn_agregartxt.UseVisualStyleBackColor = true;
            this.btn_agregartxt.Click += new System.EventHandler (this.btn_agregartxt_Click);
            //
            // btn_agregarcmb
            //
            this.btn_agregarcmb.Location = new System.Drawing.Point (336, 105);
            this.btn_agregarcmb.Name = "btn_agregarcmb";
            this.btn_agregarcmb.Size = new System.Drawing.Size (75, 23);
            this.btn_agregarcmb.TabIndex = 27;
            this.btn_agregarcmb.Text = "Agregar";
            this.btn_agregarcmb.UseVisualStyleBackColor = true;
            this.btn_agregarcmb.Click += new System.EventHandler (this.btn_agregarcmb_Click);
            //
            // txt_uuid
            //
            this.txt_uuid.Location = new System.Drawing.Point (16, 135);
            this.txt_uuid.Name = "txt_uuid";
            this.txt_uuid.Size = new System.Drawing.Size (312, 20);
            this.txt_uuid.TabIndex = 26;
            //
            // listBoxrelacionados
            //
            this.listBoxrelacionados.FormattingEnabled = true;
            this.listBoxrelacionados.Location = new System.Drawing.Point (16, 164);
            this.listBoxrelacionados.Name = "listBoxrelacionados";
            this.listBoxrelacionados.Size = new System.Drawing.Size (312, 43);
            this.listBoxrelacionados.TabIndex = 25;
            //
            // cboTRel
            //
            this.cboTRel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTRel.FormattingEnabled = true;
            this.cboTRel.Location = new System.Drawing.Point (16, 234);
            this.cboTRel.Name = "cboTRel";
            this.cboTRel.Size = new System.Drawing.Size (400, 21);
            this.cboTRel.TabIndex = 23;
            //
            // label9
            //
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point (16, 218);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size (88, 13);
            this.label9.TabIndex = 24;
            this.label9.Text = "Tipo de Relación";
            //
            // txtDesNC
            //
            this.txtDesNC.Location = new System.Drawing.Point (16, 274);
            this.txtDesNC.Multiline = true;
            this.txtDesNC.Name = "txtDesNC";
            this.txtDesNC.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDesNC.Size = new System.Drawing.Size (400, 64);
            this.txtDesNC.TabIndex = 6;
            //
            // label8
            //
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point (16, 258);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size (156, 13);
            this.label8.TabIndex = 22;
            this.label8.Text = "Concepto de la Nota de Crédito";
            //
            // btnFind
            //
            this.btnFind.Location = new System.Drawing.Point (336, 65);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size (75, 23);
            this.btnFind.TabIndex = 4;
            this.btnFind.Text = "Buscar";
            this.btnFind.UseVisualStyleBackColor = true;
            this.btnFind.Click += new System.EventHandler (this.btnFind_Click);
            //
            // txtRef
            //
            this.txtRef.Location = new System.Drawing.Point (16, 65);
            this.txtRef.Name = "txtRef";
            this.txtRef.Size = new System.Drawing.Size (312, 20);
            this.txtRef.TabIndex = 3;
            //
            // label7
            //
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point (16, 49);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size (59, 13);
            this.label7.TabIndex = 15;
            this.label7.Text = "Referencia";
            //
            // btnApli
            //
            this.btnApli.Location = new System.Drawing.Point (336, 24);
            this.btnApli.Name = "btnApli";
            this.btnApli.Size = new System.Drawing.Size (75, 23);
            this.btnApli.TabIndex = 2;
            this.btnApli.Text = "Aplicar";
            this.btnApli.UseVisualStyleBackColor = true;
            this.btnApli.Click += new System.EventHandler (this.btnApli_Click);
            //
            // dtFin
            //
            this.dtFin.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtFin.Location = new System.Drawing.Point (176, 24);
            this.dtFin.Name = "dtFin";
            this.dtFin.Size = new System.Drawing.Size (152, 20);
            this.dtFin.TabIndex = 1;
            //
            // dtIni
            //
            this.dtIni.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtIni.Location = new System.Drawing.Point (16, 24);
            this.dtIni.Name = "dtIni";
            this.dtIni.Size = new System.Drawing.Size (152, 20);
            this.dtIni.TabIndex = 0;
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point (176, 8);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size (62, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Fecha Final";
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point (16, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size (67, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "Fecha Inicial";
            //
            // cboFacRel
            //
            this.cboFacRel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFacRel.FormattingEnabled = true;
            this.cboFacRel.Location = new System.Drawing.Point (16, 105);
            this.cboFacRel.Name = "cboFacRel";
            this.cboFacRel.Size = new System.Drawing.Size (312, 21);
            this.cboFacRel.TabIndex = 5;
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point (16, 89);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size (48, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Facturas";
            //
            // tabPage3
            //
            this.tabPage3.Controls.Add (this.btnRemove);
            this.tabPage3.Controls.Add (this.lbxUUIDadd);
            this.tabPage3.Controls.Add (this.label12);
            this.tabPage3.Controls.Add (this.label11);
            this.tabPage3.Controls.Add (this.cboTipoRel);
            this.tabPage3.Controls.Add (this.btnAddUUID);
            this.tabPage3.Controls.Add (this.txtUUIDRel);
            this.tabPage3.Controls.Add (this.label10);
            this.tabPage3.Location = new System.Drawing.Point (4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size (432, 352);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Relacionar UUID";
            this.tabPage3.UseVisualStyleBackColor = true;
            //
            // btnRemove
            //
            this.btnRemove.Location = new System.Drawing.Point (323, 181);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size (75, 23);
            this.btnRemove.TabIndex = 8;
            this.btnRemove.Text = "Quitar";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler (this.btnRemove_Click);
            //
            // lbxUUIDadd
            //
            this.lbxUUIDadd.FormattingEnabled = true;
            this.lbxUUIDadd.Location = new System.Drawing.Point (30, 93);
            this.lbxUUIDadd.Name = "lbxUUIDadd";
            this.lbxUUIDadd.Size = new System.Drawing.Size (368, 82);
            this.lbxUUIDadd.TabIndex = 7;
            //
            // label12
            //
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point (27, 77);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size (73, 13);
            this.label12.TabIndex = 5;
            this.label12.Text = "UUID Factura";
            //
            // label11
            //
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point (27, 196);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size (83, 13);
            this.label11.TabIndex = 4;
            this.label11.Text = "Tipo de relación";
            //
            // cboTipoRel
            //
            this.cboTipoRel.FormattingEnabled = true;
            this.cboTipoRel.Location = new System.Drawing.Point (30, 217);
            this.cboTipoRel.Name = "cboTipoRel";
            this.cboTipoRel.Size = new System.Drawing.Size (283, 21);
            this.cboTipoRel.TabIndex = 3;
            //
            // btnAddUUID
            //
            this.btnAddUUID.Location = new System.Drawing.Point (263, 38);
            this.btnAddUUID.Name = "btnAddUUID";
            this.btnAddUUID.Size = new System.Drawing.Size (68, 23);
            this.btnAddUUID.TabIndex = 2;
            this.btnAddUUID.Text = "Agregar";
            this.btnAddUUID.UseVisualStyleBackColor = true;
            this.btnAddUUID.Click += new System.EventHandler (this.btnAddUUID_Click);
            //
            // txtUUIDRel
            //
            this.txtUUIDRel.Location = new System.Drawing.Point (30, 40);
            this.txtUUIDRel.Name = "txtUUIDRel";
            this.txtUUIDRel.Size = new System.Drawing.Size (218, 20);
            this.txtUUIDRel.TabIndex = 1;
            //
            // label10
            //
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point (27, 11);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size (177, 13);
            this.label10.TabIndex = 0;
            this.label10.Text = "Ingrese la UUID que va a relacionar";
            //
            // tabPage4
            //
            this.tabPage4.Controls.Add (this.button1);
            this.tabPage4.Location = new System.Drawing.Point (4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding (3);
            this.tabPage4.Size = new System.Drawing.Size (432, 352);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Complemento";
            this.tabPage4.UseVisualStyleBackColor = true;
            //
            // button1
            //
            this.button1.Location = new System.Drawing.Point (60, 154);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size (305, 31);
            this.button1.TabIndex = 0;
            this.button1.Text = "Administrar complemento del comprobante";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler (this.button1_Click);
            //
            // dlgAttributesAdd
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size (455, 442);
            this.Controls.Add (this.tabControl1);
            this.Controls.Add (this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgAttributesAdd";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Atributos Adicionales [CFDI 3.3]";
            this.Load += new System.EventHandler (this.dlgAttributesAdd_Load);
            this.Shown += new System.EventHandler (this.dlgAttributesAdd_Shown);
            this.panel1.ResumeLayout (false);
            this.tabControl1.ResumeLayout (false);
            this.tabPage1.ResumeLayout (false);
            this.tabPage1.PerformLayout ();
            this.tabPage2.ResumeLayout (false);
            this.tabPage2.PerformLayout ();
            this.tabPage3.ResumeLayout (false);
            this.tabPage3.PerformLayout ();
            this.tabPage4.ResumeLayout (false);
            this.ResumeLayout (false);
        }   }
}
