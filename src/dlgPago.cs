using System;
using System.Windows.Forms;

namespace talnoza.genCFDI33
{
    /// <summary>
    /// Form utilizado para capturar los datos del complemento de pago
    /// del CFDI 3.3
    /// </summary>
    public partial class dlgPago : Form
    {
        /// <summary> Contiene los datos del pago y el CFDI relacionado </summary>
        public InfoPago MyPago;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public dlgPago()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Muestra el pago y su CFDI relacionado, y carga los valores capturados de MyPago
        /// </summary>
        public void Init()
        {
            // El llamador deja en ListaCFDIS[0] el CFDI al que se aplica el pago.
            CFDIPago oPg = MyPago.ListaCFDIS[0];
            txtUUID.Text = oPg.UUID;
            txtSerie.Text = oPg.Serie;
            txtFolio.Text = oPg.Folio;
            txtMonto.Text = MyPago.Monto.ToString("N2");
            txtSaldoAnterior.Text = oPg.SaldoAnterior.ToString("N2");
            txtImportePagado.Text = oPg.ImportePagado.ToString("N2");
            txtSaldoInsoluto.Text = oPg.SaldoActual.ToString("N2");

            //FormaPago (el SAT no admite "99 Por definir" en un pago)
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
            foreach (CboItm item in cboFormaPago.Items)
            {
                if (string.Equals(item.Value, MyPago.FormaDePagoP, StringComparison.OrdinalIgnoreCase))
                {
                    cboFormaPago.SelectedItem = item;
                    break;
                }
            }

            //Moneda (se puede escribir otra clave ISO)
            cboMoneda.Items.Clear();
            cboMoneda.Items.Add("MXN");
            cboMoneda.Items.Add("USD");
            cboMoneda.Items.Add("EUR");
            cboMoneda.Text = string.IsNullOrEmpty(MyPago.MonedaP) ? "MXN" : MyPago.MonedaP;
            // El valor se limita al rango del control para que un tipo de cambio fuera de él no falle.
            nudTipoCambio.Value = Math.Min(nudTipoCambio.Maximum, Math.Max(nudTipoCambio.Minimum, MyPago.TipoCambioP));

            txtNumOperacion.Text = MyPago.NumOperacion;
            txtRfcEmisorCtaOrd.Text = MyPago.RfcEmisorCtaOrd;
            txtNomBancoOrdExt.Text = MyPago.NomBancoOrdExt;
            txtCtaOrdenante.Text = MyPago.CtaOrdenante;
            txtRfcEmisorCtaBen.Text = MyPago.RfcEmisorCtaBen;
            txtCtaBeneficiario.Text = MyPago.CtaBeneficiario;

            //Tipo de cadena de pago (vacío cuando el pago no la lleva)
            cboTipoCadPago.Items.Clear();
            cboTipoCadPago.Items.Add(new CboItm("", "Ninguna"));
            cboTipoCadPago.Items.Add(new CboItm("01", "01 SPEI"));
            cboTipoCadPago.SelectedIndex = MyPago.TipoCadPago == "01" ? 1 : 0;

            txtCertPago.Text = MyPago.CertPago;
            txtCadPago.Text = MyPago.CadPago;
            txtSelloPago.Text = MyPago.SelloPago;
            txtDomExp.Text = MyPago.DomExp;
        }

        /// <summary>
        /// Responde al botón Aceptar del form
        /// </summary>
        private void btnAceptar_Click(object sender, EventArgs e)
        {
            if (cboFormaPago.SelectedItem == null)
            {
                Utils.Advertencia("Es necesario seleccione la forma de pago.");
                cboFormaPago.Focus();
                return;
            }
            if (cboMoneda.Text.Trim().Length == 0)
            {
                Utils.Advertencia("Es necesario indique la moneda del pago.");
                cboMoneda.Focus();
                return;
            }
            if (txtDomExp.Text.Trim().Length == 0)
            {
                Utils.Advertencia("Es necesario indique el lugar de expedición.");
                txtDomExp.Focus();
                txtDomExp.SelectAll();
                return;
            }

            // Los valores se pasan a MyPago solo cuando todas las validaciones pasaron.
            MyPago.FormaDePagoP = ((CboItm)cboFormaPago.SelectedItem).Value;
            MyPago.MonedaP = cboMoneda.Text.Trim().ToUpper();
            MyPago.TipoCambioP = nudTipoCambio.Value;
            MyPago.NumOperacion = txtNumOperacion.Text.Trim();
            MyPago.RfcEmisorCtaOrd = txtRfcEmisorCtaOrd.Text.Trim();
            MyPago.NomBancoOrdExt = txtNomBancoOrdExt.Text.Trim();
            MyPago.CtaOrdenante = txtCtaOrdenante.Text.Trim();
            MyPago.RfcEmisorCtaBen = txtRfcEmisorCtaBen.Text.Trim();
            MyPago.CtaBeneficiario = txtCtaBeneficiario.Text.Trim();
            MyPago.TipoCadPago = ((CboItm)cboTipoCadPago.SelectedItem).Value;
            MyPago.CertPago = txtCertPago.Text.Trim();
            MyPago.CadPago = txtCadPago.Text.Trim();
            MyPago.SelloPago = txtSelloPago.Text.Trim();
            MyPago.DomExp = txtDomExp.Text.Trim();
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
