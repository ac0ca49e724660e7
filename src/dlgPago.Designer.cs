namespace talnoza.genCFDI33 {
    partial class dlgPago {
        /// <summary>
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; otro caso, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent() {
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnAceptar = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpCfdi = new System.Windows.Forms.GroupBox();
            this.grpPago = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtUUID = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtSerie = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtFolio = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtMonto = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtSaldoAnterior = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtImportePagado = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtSaldoInsoluto = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cboFormaPago = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cboMoneda = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.nudTipoCambio = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.txtNumOperacion = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.txtRfcEmisorCtaOrd = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtNomBancoOrdExt = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtCtaOrdenante = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.txtRfcEmisorCtaBen = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.txtCtaBeneficiario = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.cboTipoCadPago = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.txtCertPago = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.txtCadPago = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.txtSelloPago = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.txtDomExp = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.grpCfdi.SuspendLayout();
            this.grpPago.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTipoCambio)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnAceptar);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 500);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(640, 53);
            this.panel1.TabIndex = 2;
            // 
            // btnAceptar
            // 
            this.btnAceptar.Location = new System.Drawing.Point(475, 10);
            this.btnAceptar.Name = "btnAceptar";
            this.btnAceptar.Size = new System.Drawing.Size(75, 31);
            this.btnAceptar.TabIndex = 0;
            this.btnAceptar.Text = "Aceptar";
            this.btnAceptar.UseVisualStyleBackColor = true;
            this.btnAceptar.Click += new System.EventHandler(this.btnAceptar_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(556, 10);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 31);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancelar";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // grpCfdi
            // 
            this.grpCfdi.Controls.Add(this.label1);
            this.grpCfdi.Controls.Add(this.txtUUID);
            this.grpCfdi.Controls.Add(this.label2);
            this.grpCfdi.Controls.Add(this.txtSerie);
            this.grpCfdi.Controls.Add(this.label3);
            this.grpCfdi.Controls.Add(this.txtFolio);
            this.grpCfdi.Controls.Add(this.label4);
            this.grpCfdi.Controls.Add(this.txtMonto);
            this.grpCfdi.Controls.Add(this.label5);
            this.grpCfdi.Controls.Add(this.txtSaldoAnterior);
            this.grpCfdi.Controls.Add(this.label6);
            this.grpCfdi.Controls.Add(this.txtImportePagado);
            this.grpCfdi.Controls.Add(this.label7);
            this.grpCfdi.Controls.Add(this.txtSaldoInsoluto);
            this.grpCfdi.Location = new System.Drawing.Point(12, 12);
            this.grpCfdi.Name = "grpCfdi";
            this.grpCfdi.Size = new System.Drawing.Size(616, 106);
            this.grpCfdi.TabIndex = 0;
            this.grpCfdi.TabStop = false;
            this.grpCfdi.Text = "CFDI relacionado";
            // 
            // grpPago
            // 
            this.grpPago.Controls.Add(this.label8);
            this.grpPago.Controls.Add(this.cboFormaPago);
            this.grpPago.Controls.Add(this.label9);
            this.grpPago.Controls.Add(this.cboMoneda);
            this.grpPago.Controls.Add(this.label10);
            this.grpPago.Controls.Add(this.nudTipoCambio);
            this.grpPago.Controls.Add(this.label11);
            this.grpPago.Controls.Add(this.txtNumOperacion);
            this.grpPago.Controls.Add(this.label12);
            this.grpPago.Controls.Add(this.txtRfcEmisorCtaOrd);
            this.grpPago.Controls.Add(this.label13);
            this.grpPago.Controls.Add(this.txtNomBancoOrdExt);
            this.grpPago.Controls.Add(this.label14);
            this.grpPago.Controls.Add(this.txtCtaOrdenante);
            this.grpPago.Controls.Add(this.label15);
            this.grpPago.Controls.Add(this.txtRfcEmisorCtaBen);
            this.grpPago.Controls.Add(this.label16);
            this.grpPago.Controls.Add(this.txtCtaBeneficiario);
            this.grpPago.Controls.Add(this.label17);
            this.grpPago.Controls.Add(this.cboTipoCadPago);
            this.grpPago.Controls.Add(this.label18);
            this.grpPago.Controls.Add(this.txtCertPago);
            this.grpPago.Controls.Add(this.label19);
            this.grpPago.Controls.Add(this.txtCadPago);
            this.grpPago.Controls.Add(this.label20);
            this.grpPago.Controls.Add(this.txtSelloPago);
            this.grpPago.Controls.Add(this.label21);
            this.grpPago.Controls.Add(this.txtDomExp);
            this.grpPago.Location = new System.Drawing.Point(12, 126);
            this.grpPago.Name = "grpPago";
            this.grpPago.Size = new System.Drawing.Size(616, 366);
            this.grpPago.TabIndex = 1;
            this.grpPago.TabStop = false;
            this.grpPago.Text = "Datos del pago";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 25);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "UUID:";
            // 
            // txtUUID
            // 
            this.txtUUID.Location = new System.Drawing.Point(115, 22);
            this.txtUUID.Name = "txtUUID";
            this.txtUUID.ReadOnly = true;
            this.txtUUID.Size = new System.Drawing.Size(490, 20);
            this.txtUUID.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 51);
            this.label2.Name = "label2";
            this.label2.TabIndex = 2;
            this.label2.Text = "Serie:";
            // 
            // txtSerie
            // 
            this.txtSerie.Location = new System.Drawing.Point(115, 48);
            this.txtSerie.Name = "txtSerie";
            this.txtSerie.ReadOnly = true;
            this.txtSerie.Size = new System.Drawing.Size(95, 20);
            this.txtSerie.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(225, 51);
            this.label3.Name = "label3";
            this.label3.TabIndex = 4;
            this.label3.Text = "Folio:";
            // 
            // txtFolio
            // 
            this.txtFolio.Location = new System.Drawing.Point(330, 48);
            this.txtFolio.Name = "txtFolio";
            this.txtFolio.ReadOnly = true;
            this.txtFolio.Size = new System.Drawing.Size(95, 20);
            this.txtFolio.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(440, 51);
            this.label4.Name = "label4";
            this.label4.TabIndex = 6;
            this.label4.Text = "Monto del pago:";
            // 
            // txtMonto
            // 
            this.txtMonto.Location = new System.Drawing.Point(530, 48);
            this.txtMonto.Name = "txtMonto";
            this.txtMonto.ReadOnly = true;
            this.txtMonto.Size = new System.Drawing.Size(75, 20);
            this.txtMonto.TabIndex = 7;
            this.txtMonto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 77);
            this.label5.Name = "label5";
            this.label5.TabIndex = 8;
            this.label5.Text = "Saldo anterior:";
            // 
            // txtSaldoAnterior
            // 
            this.txtSaldoAnterior.Location = new System.Drawing.Point(115, 74);
            this.txtSaldoAnterior.Name = "txtSaldoAnterior";
            this.txtSaldoAnterior.ReadOnly = true;
            this.txtSaldoAnterior.Size = new System.Drawing.Size(95, 20);
            this.txtSaldoAnterior.TabIndex = 9;
            this.txtSaldoAnterior.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(225, 77);
            this.label6.Name = "label6";
            this.label6.TabIndex = 10;
            this.label6.Text = "Importe pagado:";
            // 
            // txtImportePagado
            // 
            this.txtImportePagado.Location = new System.Drawing.Point(330, 74);
            this.txtImportePagado.Name = "txtImportePagado";
            this.txtImportePagado.ReadOnly = true;
            this.txtImportePagado.Size = new System.Drawing.Size(95, 20);
            this.txtImportePagado.TabIndex = 11;
            this.txtImportePagado.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(440, 77);
            this.label7.Name = "label7";
            this.label7.TabIndex = 12;
            this.label7.Text = "Saldo insoluto:";
            // 
            // txtSaldoInsoluto
            // 
            this.txtSaldoInsoluto.Location = new System.Drawing.Point(530, 74);
            this.txtSaldoInsoluto.Name = "txtSaldoInsoluto";
            this.txtSaldoInsoluto.ReadOnly = true;
            this.txtSaldoInsoluto.Size = new System.Drawing.Size(75, 20);
            this.txtSaldoInsoluto.TabIndex = 13;
            this.txtSaldoInsoluto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 25);
            this.label8.Name = "label8";
            this.label8.TabIndex = 14;
            this.label8.Text = "Forma de pago:";
            // 
            // cboFormaPago
            // 
            this.cboFormaPago.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFormaPago.FormattingEnabled = true;
            this.cboFormaPago.Location = new System.Drawing.Point(190, 22);
            this.cboFormaPago.Name = "cboFormaPago";
            this.cboFormaPago.Size = new System.Drawing.Size(415, 21);
            this.cboFormaPago.TabIndex = 15;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(12, 51);
            this.label9.Name = "label9";
            this.label9.TabIndex = 16;
            this.label9.Text = "Moneda:";
            // 
            // cboMoneda
            // 
            this.cboMoneda.FormattingEnabled = true;
            this.cboMoneda.Location = new System.Drawing.Point(190, 48);
            this.cboMoneda.Name = "cboMoneda";
            this.cboMoneda.Size = new System.Drawing.Size(80, 21);
            this.cboMoneda.TabIndex = 17;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(330, 51);
            this.label10.Name = "label10";
            this.label10.TabIndex = 18;
            this.label10.Text = "Tipo de cambio:";
            // 
            // nudTipoCambio
            // 
            this.nudTipoCambio.DecimalPlaces = 6;
            this.nudTipoCambio.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.nudTipoCambio.Location = new System.Drawing.Point(445, 48);
            this.nudTipoCambio.Maximum = new decimal(new int[] { 999999, 0, 0, 0 });
            this.nudTipoCambio.Name = "nudTipoCambio";
            this.nudTipoCambio.Size = new System.Drawing.Size(160, 20);
            this.nudTipoCambio.TabIndex = 19;
            this.nudTipoCambio.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(12, 77);
            this.label11.Name = "label11";
            this.label11.TabIndex = 20;
            this.label11.Text = "Número de operación:";
            // 
            // txtNumOperacion
            // 
            this.txtNumOperacion.Location = new System.Drawing.Point(190, 74);
            this.txtNumOperacion.MaxLength = 100;
            this.txtNumOperacion.Name = "txtNumOperacion";
            this.txtNumOperacion.Size = new System.Drawing.Size(415, 20);
            this.txtNumOperacion.TabIndex = 21;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(12, 103);
            this.label12.Name = "label12";
            this.label12.TabIndex = 22;
            this.label12.Text = "RFC del banco ordenante:";
            // 
            // txtRfcEmisorCtaOrd
            // 
            this.txtRfcEmisorCtaOrd.Location = new System.Drawing.Point(190, 100);
            this.txtRfcEmisorCtaOrd.MaxLength = 13;
            this.txtRfcEmisorCtaOrd.Name = "txtRfcEmisorCtaOrd";
            this.txtRfcEmisorCtaOrd.Size = new System.Drawing.Size(130, 20);
            this.txtRfcEmisorCtaOrd.TabIndex = 23;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(12, 129);
            this.label13.Name = "label13";
            this.label13.TabIndex = 24;
            this.label13.Text = "Banco ordenante extranjero:";
            // 
            // txtNomBancoOrdExt
            // 
            this.txtNomBancoOrdExt.Location = new System.Drawing.Point(190, 126);
            this.txtNomBancoOrdExt.MaxLength = 300;
            this.txtNomBancoOrdExt.Name = "txtNomBancoOrdExt";
            this.txtNomBancoOrdExt.Size = new System.Drawing.Size(415, 20);
            this.txtNomBancoOrdExt.TabIndex = 25;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(12, 155);
            this.label14.Name = "label14";
            this.label14.TabIndex = 26;
            this.label14.Text = "Cuenta ordenante:";
            // 
            // txtCtaOrdenante
            // 
            this.txtCtaOrdenante.Location = new System.Drawing.Point(190, 152);
            this.txtCtaOrdenante.MaxLength = 50;
            this.txtCtaOrdenante.Name = "txtCtaOrdenante";
            this.txtCtaOrdenante.Size = new System.Drawing.Size(415, 20);
            this.txtCtaOrdenante.TabIndex = 27;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(12, 181);
            this.label15.Name = "label15";
            this.label15.TabIndex = 28;
            this.label15.Text = "RFC del banco beneficiario:";
            // 
            // txtRfcEmisorCtaBen
            // 
            this.txtRfcEmisorCtaBen.Location = new System.Drawing.Point(190, 178);
            this.txtRfcEmisorCtaBen.MaxLength = 13;
            this.txtRfcEmisorCtaBen.Name = "txtRfcEmisorCtaBen";
            this.txtRfcEmisorCtaBen.Size = new System.Drawing.Size(130, 20);
            this.txtRfcEmisorCtaBen.TabIndex = 29;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(12, 207);
            this.label16.Name = "label16";
            this.label16.TabIndex = 30;
            this.label16.Text = "Cuenta beneficiario:";
            // 
            // txtCtaBeneficiario
            // 
            this.txtCtaBeneficiario.Location = new System.Drawing.Point(190, 204);
            this.txtCtaBeneficiario.MaxLength = 50;
            this.txtCtaBeneficiario.Name = "txtCtaBeneficiario";
            this.txtCtaBeneficiario.Size = new System.Drawing.Size(415, 20);
            this.txtCtaBeneficiario.TabIndex = 31;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(12, 233);
            this.label17.Name = "label17";
            this.label17.TabIndex = 32;
            this.label17.Text = "Tipo de cadena de pago:";
            // 
            // cboTipoCadPago
            // 
            this.cboTipoCadPago.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTipoCadPago.FormattingEnabled = true;
            this.cboTipoCadPago.Location = new System.Drawing.Point(190, 230);
            this.cboTipoCadPago.Name = "cboTipoCadPago";
            this.cboTipoCadPago.Size = new System.Drawing.Size(130, 21);
            this.cboTipoCadPago.TabIndex = 33;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(12, 259);
            this.label18.Name = "label18";
            this.label18.TabIndex = 34;
            this.label18.Text = "Certificado del pago:";
            // 
            // txtCertPago
            // 
            this.txtCertPago.Location = new System.Drawing.Point(190, 256);
            this.txtCertPago.Name = "txtCertPago";
            this.txtCertPago.Size = new System.Drawing.Size(415, 20);
            this.txtCertPago.TabIndex = 35;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(12, 285);
            this.label19.Name = "label19";
            this.label19.TabIndex = 36;
            this.label19.Text = "Cadena original del pago:";
            // 
            // txtCadPago
            // 
            this.txtCadPago.Location = new System.Drawing.Point(190, 282);
            this.txtCadPago.Name = "txtCadPago";
            this.txtCadPago.Size = new System.Drawing.Size(415, 20);
            this.txtCadPago.TabIndex = 37;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(12, 311);
            this.label20.Name = "label20";
            this.label20.TabIndex = 38;
            this.label20.Text = "Sello del pago:";
            // 
            // txtSelloPago
            // 
            this.txtSelloPago.Location = new System.Drawing.Point(190, 308);
            this.txtSelloPago.Name = "txtSelloPago";
            this.txtSelloPago.Size = new System.Drawing.Size(415, 20);
            this.txtSelloPago.TabIndex = 39;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(12, 337);
            this.label21.Name = "label21";
            this.label21.TabIndex = 40;
            this.label21.Text = "Lugar de expedición (C.P.):";
            // 
            // txtDomExp
            // 
            this.txtDomExp.Location = new System.Drawing.Point(190, 334);
            this.txtDomExp.MaxLength = 5;
            this.txtDomExp.Name = "txtDomExp";
            this.txtDomExp.Size = new System.Drawing.Size(80, 20);
            this.txtDomExp.TabIndex = 41;
            // 
            // dlgPago
            // 
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 553);
            this.Controls.Add(this.grpPago);
            this.Controls.Add(this.grpCfdi);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgPago";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Complemento de Pago [CFDI 3.3]";
            this.panel1.ResumeLayout(false);
            this.grpCfdi.ResumeLayout(false);
            this.grpCfdi.PerformLayout();
            this.grpPago.ResumeLayout(false);
            this.grpPago.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTipoCambio)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnAceptar;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox grpCfdi;
        private System.Windows.Forms.GroupBox grpPago;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtUUID;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtSerie;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtFolio;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtMonto;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtSaldoAnterior;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtImportePagado;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtSaldoInsoluto;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox cboFormaPago;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox cboMoneda;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown nudTipoCambio;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox txtNumOperacion;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtRfcEmisorCtaOrd;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtNomBancoOrdExt;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox txtCtaOrdenante;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox txtRfcEmisorCtaBen;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox txtCtaBeneficiario;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.ComboBox cboTipoCadPago;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox txtCertPago;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox txtCadPago;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox txtSelloPago;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.TextBox txtDomExp;
    }
}
