namespace SmartReply2010_shared {
    partial class SmartReply2010PropertyPage {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.label4 = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonUp = new System.Windows.Forms.Button();
            this.buttonClear = new System.Windows.Forms.Button();
            this.buttonDel = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioAddressFormat3 = new System.Windows.Forms.RadioButton();
            this.radioAddressFormat2 = new System.Windows.Forms.RadioButton();
            this.radioAddressFormat1 = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.buttonAdAddresses = new System.Windows.Forms.Button();
            this.buttonAdditionalMailboxes = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.labelSendUsingAccount = new System.Windows.Forms.Label();
            this.labelEmailAddress = new System.Windows.Forms.Label();
            this.labelDisplayName = new System.Windows.Forms.Label();
            this.labelType = new System.Windows.Forms.Label();
            this.labelAccountName = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 408);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(106, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "SmartReply 2010 ver";
            // 
            // linkLabel1
            // 
            this.linkLabel1.Location = new System.Drawing.Point(333, 408);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(101, 13);
            this.linkLabel1.TabIndex = 7;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "www.vendor.example";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox4);
            this.groupBox1.Controls.Add(this.buttonDown);
            this.groupBox1.Controls.Add(this.buttonUp);
            this.groupBox1.Controls.Add(this.buttonClear);
            this.groupBox1.Controls.Add(this.buttonDel);
            this.groupBox1.Controls.Add(this.buttonEdit);
            this.groupBox1.Controls.Add(this.buttonAdd);
            this.groupBox1.Controls.Add(this.listView1);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(424, 286);
            this.groupBox1.TabIndex = 19;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Identities";
            // 
            // buttonDown
            // 
            this.buttonDown.Enabled = false;
            this.buttonDown.Location = new System.Drawing.Point(352, 155);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(63, 23);
            this.buttonDown.TabIndex = 31;
            this.buttonDown.Text = "Down";
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            // 
            // buttonUp
            // 
            this.buttonUp.Enabled = false;
            this.buttonUp.Location = new System.Drawing.Point(283, 155);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(63, 23);
            this.buttonUp.TabIndex = 30;
            this.buttonUp.Text = "Up";
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
            // 
            // buttonClear
            // 
            this.buttonClear.Enabled = false;
            this.buttonClear.Location = new System.Drawing.Point(214, 155);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(63, 23);
            this.buttonClear.TabIndex = 29;
            this.buttonClear.Text = "Clear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // buttonDel
            // 
            this.buttonDel.Enabled = false;
            this.buttonDel.Location = new System.Drawing.Point(145, 155);
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.Size = new System.Drawing.Size(63, 23);
            this.buttonDel.TabIndex = 28;
            this.buttonDel.Text = "Delete";
            this.buttonDel.UseVisualStyleBackColor = true;
            this.buttonDel.Click += new System.EventHandler(this.buttonDel_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Enabled = false;
            this.buttonEdit.Location = new System.Drawing.Point(76, 155);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(63, 23);
            this.buttonEdit.TabIndex = 27;
            this.buttonEdit.Text = "Edit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(7, 155);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(63, 23);
            this.buttonAdd.TabIndex = 26;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // listView1
            // 
            this.listView1.BackColor = System.Drawing.SystemColors.Control;
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(3, 19);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(418, 126);
            this.listView1.TabIndex = 25;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView1_ItemSelectionChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.radioAddressFormat3);
            this.groupBox2.Controls.Add(this.radioAddressFormat2);
            this.groupBox2.Controls.Add(this.radioAddressFormat1);
            this.groupBox2.Location = new System.Drawing.Point(3, 358);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(424, 43);
            this.groupBox2.TabIndex = 20;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Address Format";
            // 
            // radioAddressFormat3
            // 
            this.radioAddressFormat3.AutoSize = true;
            this.radioAddressFormat3.Location = new System.Drawing.Point(274, 19);
            this.radioAddressFormat3.Name = "radioAddressFormat3";
            this.radioAddressFormat3.Size = new System.Drawing.Size(144, 17);
            this.radioAddressFormat3.TabIndex = 24;
            this.radioAddressFormat3.TabStop = true;
            this.radioAddressFormat3.Tag = "3";
            this.radioAddressFormat3.Text = "[SMTP:<aaa@bbb.ccc>]";
            this.radioAddressFormat3.UseVisualStyleBackColor = true;
            this.radioAddressFormat3.CheckedChanged += new System.EventHandler(this.radioAddressFormat3_CheckedChanged);
            // 
            // radioAddressFormat2
            // 
            this.radioAddressFormat2.AutoSize = true;
            this.radioAddressFormat2.Location = new System.Drawing.Point(123, 19);
            this.radioAddressFormat2.Name = "radioAddressFormat2";
            this.radioAddressFormat2.Size = new System.Drawing.Size(132, 17);
            this.radioAddressFormat2.TabIndex = 23;
            this.radioAddressFormat2.TabStop = true;
            this.radioAddressFormat2.Tag = "2";
            this.radioAddressFormat2.Text = "[SMTP:aaa@bbb.ccc]";
            this.radioAddressFormat2.UseVisualStyleBackColor = true;
            this.radioAddressFormat2.CheckedChanged += new System.EventHandler(this.radioAddressFormat2_CheckedChanged);
            // 
            // radioAddressFormat1
            // 
            this.radioAddressFormat1.AutoSize = true;
            this.radioAddressFormat1.Location = new System.Drawing.Point(7, 19);
            this.radioAddressFormat1.Name = "radioAddressFormat1";
            this.radioAddressFormat1.Size = new System.Drawing.Size(93, 17);
            this.radioAddressFormat1.TabIndex = 22;
            this.radioAddressFormat1.TabStop = true;
            this.radioAddressFormat1.Tag = "1";
            this.radioAddressFormat1.Text = "aaa@bbb.ccc";
            this.radioAddressFormat1.UseVisualStyleBackColor = true;
            this.radioAddressFormat1.CheckedChanged += new System.EventHandler(this.radioAddressFormat1_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.buttonAdAddresses);
            this.groupBox3.Controls.Add(this.buttonAdditionalMailboxes);
            this.groupBox3.Location = new System.Drawing.Point(3, 298);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(424, 51);
            this.groupBox3.TabIndex = 21;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Populate Identities List with";
            // 
            // buttonAdAddresses
            // 
            this.buttonAdAddresses.Location = new System.Drawing.Point(7, 17);
            this.buttonAdAddresses.Name = "buttonAdAddresses";
            this.buttonAdAddresses.Size = new System.Drawing.Size(201, 23);
            this.buttonAdAddresses.TabIndex = 35;
            this.buttonAdAddresses.Text = "Active Directory Addresses";
            this.buttonAdAddresses.UseVisualStyleBackColor = true;
            this.buttonAdAddresses.Click += new System.EventHandler(this.buttonAdAddresses_Click);
            // 
            // buttonAdditionalMailboxes
            // 
            this.buttonAdditionalMailboxes.Location = new System.Drawing.Point(214, 17);
            this.buttonAdditionalMailboxes.Name = "buttonAdditionalMailboxes";
            this.buttonAdditionalMailboxes.Size = new System.Drawing.Size(201, 23);
            this.buttonAdditionalMailboxes.TabIndex = 34;
            this.buttonAdditionalMailboxes.Text = "Additional Mailboxes";
            this.buttonAdditionalMailboxes.UseVisualStyleBackColor = true;
            this.buttonAdditionalMailboxes.Click += new System.EventHandler(this.buttonAdditionalMailboxes_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.labelSendUsingAccount);
            this.groupBox4.Controls.Add(this.labelEmailAddress);
            this.groupBox4.Controls.Add(this.labelDisplayName);
            this.groupBox4.Controls.Add(this.labelType);
            this.groupBox4.Controls.Add(this.labelAccountName);
            this.groupBox4.Controls.Add(this.label6);
            this.groupBox4.Controls.Add(this.label5);
            this.groupBox4.Controls.Add(this.label3);
            this.groupBox4.Controls.Add(this.label2);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Location = new System.Drawing.Point(7, 184);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(408, 96);
            this.groupBox4.TabIndex = 32;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Selected Identity Parameters";
            // 
            // labelSendUsingAccount
            // 
            this.labelSendUsingAccount.Location = new System.Drawing.Point(142, 73);
            this.labelSendUsingAccount.Name = "labelSendUsingAccount";
            this.labelSendUsingAccount.Size = new System.Drawing.Size(260, 13);
            this.labelSendUsingAccount.TabIndex = 51;
            // 
            // labelEmailAddress
            // 
            this.labelEmailAddress.Location = new System.Drawing.Point(142, 60);
            this.labelEmailAddress.Name = "labelEmailAddress";
            this.labelEmailAddress.Size = new System.Drawing.Size(260, 13);
            this.labelEmailAddress.TabIndex = 50;
            // 
            // labelDisplayName
            // 
            this.labelDisplayName.Location = new System.Drawing.Point(142, 47);
            this.labelDisplayName.Name = "labelDisplayName";
            this.labelDisplayName.Size = new System.Drawing.Size(260, 13);
            this.labelDisplayName.TabIndex = 49;
            // 
            // labelType
            // 
            this.labelType.Location = new System.Drawing.Point(142, 34);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(260, 13);
            this.labelType.TabIndex = 48;
            // 
            // labelAccountName
            // 
            this.labelAccountName.Location = new System.Drawing.Point(142, 21);
            this.labelAccountName.Name = "labelAccountName";
            this.labelAccountName.Size = new System.Drawing.Size(260, 13);
            this.labelAccountName.TabIndex = 47;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 73);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(130, 13);
            this.label6.TabIndex = 46;
            this.label6.Text = "Send Using Account";
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 47);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(130, 13);
            this.label5.TabIndex = 45;
            this.label5.Text = "Display Name";
            this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 60);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(130, 13);
            this.label3.TabIndex = 44;
            this.label3.Text = "E-mail Address";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 34);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(130, 13);
            this.label2.TabIndex = 43;
            this.label2.Text = "Type";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(130, 13);
            this.label1.TabIndex = 42;
            this.label1.Text = "Account Name";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // SmartReply2010PropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.label4);
            this.Name = "SmartReply2010PropertyPage";
            this.Size = new System.Drawing.Size(431, 435);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Button buttonClear;
        private System.Windows.Forms.Button buttonDel;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton radioAddressFormat2;
        private System.Windows.Forms.RadioButton radioAddressFormat1;
        private System.Windows.Forms.RadioButton radioAddressFormat3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button buttonAdAddresses;
        private System.Windows.Forms.Button buttonAdditionalMailboxes;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label labelSendUsingAccount;
        private System.Windows.Forms.Label labelEmailAddress;
        private System.Windows.Forms.Label labelDisplayName;
        private System.Windows.Forms.Label labelType;
        private System.Windows.Forms.Label labelAccountName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
    }
}
