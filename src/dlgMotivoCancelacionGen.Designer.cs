namespace talnoza.genCFDI33 {
    partial class dlgMotivoCancelacionGen {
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
            this.pnlMotivoCancelacion = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.btnCancelar = new System.Windows.Forms.Button();
            this.btnMotivoAceptar = new System.Windows.Forms.Button();
            this.lblTextUUIEDRef = new System.Windows.Forms.Label();
            this.txtReferencia = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbxMotivos = new System.Windows.Forms.ComboBox();
            this.pnlMotivoCancelacion.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMotivoCancelacion
            // 
            this.pnlMotivoCancelacion.BackColor = System.Drawing.Color.White;
            this.pnlMotivoCancelacion.Controls.Add(this.label4);
            this.pnlMotivoCancelacion.Controls.Add(this.btnCancelar);
            this.pnlMotivoCancelacion.Controls.Add(this.btnMotivoAceptar);
            this.pnlMotivoCancelacion.Controls.Add(this.lblTextUUIEDRef);
            this.pnlMotivoCancelacion.Controls.Add(this.txtReferencia);
            this.pnlMotivoCancelacion.Controls.Add(this.label3);
            this.pnlMotivoCancelacion.Controls.Add(this.cbxMotivos);
            this.pnlMotivoCancelacion.Location = new System.Drawing.Point(0, 0);
            this.pnlMotivoCancelacion.Name = "pnlMotivoCancelacion";
            this.pnlMotivoCancelacion.Size = new System.Drawing.Size(534, 331);
            this.pnlMotivoCancelacion.TabIndex = 10;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(37, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(444, 21);
            this.label4.TabIndex = 6;
            this.label4.Text = "Por favor, a continuación ingrese el motivo de su cancelación.";
            // 
            // btnCancelar
            // 
            this.btnCancelar.Location = new System.Drawing.Point(406, 273);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(78, 25);
            this.btnCancelar.TabIndex = 5;
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Click += new System.EventHandler(this.btnCancelar_Click);
            // 
            // btnMotivoAceptar
            // 
            this.btnMotivoAceptar.Location = new System.Drawing.Point(298, 273);
            this.btnMotivoAceptar.Name = "btnMotivoAceptar";
            this.btnMotivoAceptar.Size = new System.Drawing.Size(78, 25);
            this.btnMotivoAceptar.TabIndex = 4;
            this.btnMotivoAceptar.Text = "Aceptar";
            this.btnMotivoAceptar.UseVisualStyleBackColor = true;
            this.btnMotivoAceptar.Click += new System.EventHandler(this.btnMotivoAceptar_Click);
            // 
            // lblTextUUIEDRef
            // 
            this.lblTextUUIEDRef.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTextUUIEDRef.Location = new System.Drawing.Point(37, 181);
            this.lblTextUUIEDRef.Name = "lblTextUUIEDRef";
            this.lblTextUUIEDRef.Size = new System.Drawing.Size(444, 21);
            this.lblTextUUIEDRef.TabIndex = 3;
            this.lblTextUUIEDRef.Text = "Por favor, ingresa el UUID del nuevo folio reexpedido (Folio de Sustitución)";
            this.lblTextUUIEDRef.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTextUUIEDRef.Visible = false;
            // 
            // txtReferencia
            // 
            this.txtReferencia.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtReferencia.Location = new System.Drawing.Point(40, 209);
            this.txtReferencia.Name = "txtReferencia";
            this.txtReferencia.Size = new System.Drawing.Size(311, 23);
            this.txtReferencia.TabIndex = 2;
            this.txtReferencia.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtReferencia.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(37, 103);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(155, 18);
            this.label3.TabIndex = 1;
            this.label3.Text = "Motivo de cancelación:";
            // 
            // cbxMotivos
            // 
            this.cbxMotivos.BackColor = System.Drawing.Color.White;
            this.cbxMotivos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxMotivos.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbxMotivos.FormattingEnabled = true;
            this.cbxMotivos.Location = new System.Drawing.Point(40, 129);
            this.cbxMotivos.Name = "cbxMotivos";
            this.cbxMotivos.Size = new System.Drawing.Size(441, 22);
            this.cbxMotivos.TabIndex = 0;
            this.cbxMotivos.SelectedIndexChanged += new System.EventHandler(this.cbxMotivos_SelectedIndexChanged);
            // 
            // dlgMotivoCancelacionGen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(533, 330);
            this.Controls.Add(this.pnlMotivoCancelacion);
            this.Name = "dlgMotivoCancelacionGen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Motivo de cancelación";
            this.pnlMotivoCancelacion.ResumeLayout(false);
            this.pnlMotivoCancelacion.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel pnlMotivoCancelacion;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnCancelar;
        private System.Windows.Forms.Button btnMotivoAceptar;
        private System.Windows.Forms.Label lblTextUUIEDRef;
        private System.Windows.Forms.TextBox txtReferencia;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbxMotivos;
    }
}
