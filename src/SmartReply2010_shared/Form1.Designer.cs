namespace SmartReply2010_shared {
    partial class Form1 {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.labelAccountName = new System.Windows.Forms.Label();
            this.textBoxAccountName = new System.Windows.Forms.TextBox();
            this.labelDisplayName = new System.Windows.Forms.Label();
            this.textBoxDisplayName = new System.Windows.Forms.TextBox();
            this.labelEmailAddress = new System.Windows.Forms.Label();
            this.textBoxEmailAddress = new System.Windows.Forms.TextBox();
            this.labelSendUsing = new System.Windows.Forms.Label();
            this.comboBoxSendUsing = new System.Windows.Forms.ComboBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // labelAccountName
            //
            this.labelAccountName.Location = new System.Drawing.Point(12, 15);
            this.labelAccountName.Name = "labelAccountName";
            this.labelAccountName.Size = new System.Drawing.Size(120, 13);
            this.labelAccountName.Text = "Account Name";
            //
            // textBoxAccountName
            //
            this.textBoxAccountName.Location = new System.Drawing.Point(138, 12);
            this.textBoxAccountName.Name = "textBoxAccountName";
            this.textBoxAccountName.Size = new System.Drawing.Size(240, 20);
            this.textBoxAccountName.TabIndex = 0;
            //
            // labelDisplayName
            //
            this.labelDisplayName.Location = new System.Drawing.Point(12, 41);
            this.labelDisplayName.Name = "labelDisplayName";
            this.labelDisplayName.Size = new System.Drawing.Size(120, 13);
            this.labelDisplayName.Text = "Display Name";
            //
            // textBoxDisplayName
            //
            this.textBoxDisplayName.Location = new System.Drawing.Point(138, 38);
            this.textBoxDisplayName.Name = "textBoxDisplayName";
            this.textBoxDisplayName.Size = new System.Drawing.Size(240, 20);
            this.textBoxDisplayName.TabIndex = 1;
            //
            // labelEmailAddress
            //
            this.labelEmailAddress.Location = new System.Drawing.Point(12, 67);
            this.labelEmailAddress.Name = "labelEmailAddress";
            this.labelEmailAddress.Size = new System.Drawing.Size(120, 13);
            this.labelEmailAddress.Text = "E-mail Address";
            //
            // textBoxEmailAddress
            //
            this.textBoxEmailAddress.Location = new System.Drawing.Point(138, 64);
            this.textBoxEmailAddress.Name = "textBoxEmailAddress";
            this.textBoxEmailAddress.Size = new System.Drawing.Size(240, 20);
            this.textBoxEmailAddress.TabIndex = 2;
            //
            // labelSendUsing
            //
            this.labelSendUsing.Location = new System.Drawing.Point(12, 93);
            this.labelSendUsing.Name = "labelSendUsing";
            this.labelSendUsing.Size = new System.Drawing.Size(120, 13);
            this.labelSendUsing.Text = "Send Using Account";
            //
            // comboBoxSendUsing
            //
            this.comboBoxSendUsing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSendUsing.Location = new System.Drawing.Point(138, 90);
            this.comboBoxSendUsing.Name = "comboBoxSendUsing";
            this.comboBoxSendUsing.Size = new System.Drawing.Size(240, 21);
            this.comboBoxSendUsing.TabIndex = 3;
            //
            // buttonOK
            //
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(222, 124);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            //
            // buttonCancel
            //
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(303, 124);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            //
            // Form1
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(390, 159);
            this.Controls.Add(this.labelAccountName);
            this.Controls.Add(this.textBoxAccountName);
            this.Controls.Add(this.labelDisplayName);
            this.Controls.Add(this.textBoxDisplayName);
            this.Controls.Add(this.labelEmailAddress);
            this.Controls.Add(this.textBoxEmailAddress);
            this.Controls.Add(this.labelSendUsing);
            this.Controls.Add(this.comboBoxSendUsing);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SmartReply - Identity";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelAccountName;
        public System.Windows.Forms.TextBox textBoxAccountName;
        private System.Windows.Forms.Label labelDisplayName;
        public System.Windows.Forms.TextBox textBoxDisplayName;
        private System.Windows.Forms.Label labelEmailAddress;
        public System.Windows.Forms.TextBox textBoxEmailAddress;
        private System.Windows.Forms.Label labelSendUsing;
        public System.Windows.Forms.ComboBox comboBoxSendUsing;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
