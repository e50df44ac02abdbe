namespace SelleZo.Sequence.Toolkit
{
    partial class frmSequenceToolkit
    {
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSequenceToolkit));
            this.btnEncrypterDecrypter = new System.Windows.Forms.Button();
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnLicReqGen = new System.Windows.Forms.Button();
            this.btnSMTPTester = new System.Windows.Forms.Button();
            this.btnPortTesting = new System.Windows.Forms.Button();
            this.lblMembers = new System.Windows.Forms.LinkLabel();
            this.txtHelp = new System.Windows.Forms.TextBox();
            this.lblWelcome = new System.Windows.Forms.Label();
            this.lblHelp = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.btnLDAPQueryTester = new System.Windows.Forms.Button();
            this.gbLicensing = new System.Windows.Forms.GroupBox();
            this.gbConfiguration = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
            this.gbLicensing.SuspendLayout();
            this.gbConfiguration.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnEncrypterDecrypter
            // 
            this.btnEncrypterDecrypter.Location = new System.Drawing.Point(6, 106);
            this.btnEncrypterDecrypter.Name = "btnEncrypterDecrypter";
            this.btnEncrypterDecrypter.Size = new System.Drawing.Size(220, 23);
            this.btnEncrypterDecrypter.TabIndex = 0;
            this.btnEncrypterDecrypter.Text = "Encryption Tool";
            this.btnEncrypterDecrypter.UseVisualStyleBackColor = true;
            this.btnEncrypterDecrypter.Click += new System.EventHandler(this.btnEncrypterDecrypter_Click);
            this.btnEncrypterDecrypter.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnEncrypterDecrypter.MouseHover += new System.EventHandler(this.btn_MouseHover);
            // 
            // pictureBoxLogo
            // 
            this.pictureBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxLogo.Image")));
            this.pictureBoxLogo.Location = new System.Drawing.Point(10, 10);
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.Size = new System.Drawing.Size(230, 73);
            this.pictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxLogo.TabIndex = 1;
            this.pictureBoxLogo.TabStop = false;
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(16, 324);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(220, 23);
            this.btnExit.TabIndex = 9;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            this.btnExit.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnExit.MouseHover += new System.EventHandler(this.btn_MouseHover);
            // 
            // btnLicReqGen
            // 
            this.btnLicReqGen.Location = new System.Drawing.Point(6, 19);
            this.btnLicReqGen.Name = "btnLicReqGen";
            this.btnLicReqGen.Size = new System.Drawing.Size(220, 23);
            this.btnLicReqGen.TabIndex = 2;
            this.btnLicReqGen.Text = "License Request Generator";
            this.btnLicReqGen.UseVisualStyleBackColor = true;
            this.btnLicReqGen.Click += new System.EventHandler(this.btnLicReqGen_Click);
            this.btnLicReqGen.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnLicReqGen.MouseHover += new System.EventHandler(this.btn_MouseHover);
            // 
            // btnSMTPTester
            // 
            this.btnSMTPTester.Location = new System.Drawing.Point(6, 48);
            this.btnSMTPTester.Name = "btnSMTPTester";
            this.btnSMTPTester.Size = new System.Drawing.Size(220, 23);
            this.btnSMTPTester.TabIndex = 7;
            this.btnSMTPTester.Text = "SMTP Tester";
            this.btnSMTPTester.UseVisualStyleBackColor = true;
            this.btnSMTPTester.Click += new System.EventHandler(this.btnSMTPTester_Click);
            this.btnSMTPTester.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnSMTPTester.MouseHover += new System.EventHandler(this.btn_MouseHover);
            // 
            // btnPortTesting
            // 
            this.btnPortTesting.Location = new System.Drawing.Point(6, 77);
            this.btnPortTesting.Name = "btnPortTesting";
            this.btnPortTesting.Size = new System.Drawing.Size(220, 23);
            this.btnPortTesting.TabIndex = 8;
            this.btnPortTesting.Text = "Port Testing";
            this.btnPortTesting.UseVisualStyleBackColor = true;
            this.btnPortTesting.Click += new System.EventHandler(this.btnPortTesting_Click);
            this.btnPortTesting.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnPortTesting.MouseHover += new System.EventHandler(this.btn_MouseHover);
            // 
            // lblMembers
            // 
            this.lblMembers.AutoSize = true;
            this.lblMembers.Location = new System.Drawing.Point(13, 455);
            this.lblMembers.Name = "lblMembers";
            this.lblMembers.Size = new System.Drawing.Size(138, 13);
            this.lblMembers.TabIndex = 10;
            this.lblMembers.TabStop = true;
            this.lblMembers.Text = "SelleZo Knowledge Center";
            this.lblMembers.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblMembers.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblMembers_LinkClicked);
            // 
            // txtHelp
            // 
            this.txtHelp.Location = new System.Drawing.Point(16, 352);
            this.txtHelp.Multiline = true;
            this.txtHelp.Name = "txtHelp";
            this.txtHelp.ReadOnly = true;
            this.txtHelp.Size = new System.Drawing.Size(220, 100);
            this.txtHelp.TabIndex = 20;
            // 
            // lblWelcome
            // 
            this.lblWelcome.AutoSize = true;
            this.lblWelcome.Location = new System.Drawing.Point(10, 88);
            this.lblWelcome.Name = "lblWelcome";
            this.lblWelcome.Size = new System.Drawing.Size(169, 13);
            this.lblWelcome.TabIndex = 10;
            this.lblWelcome.Text = "Welcome to the Sequence Toolkit";
            // 
            // lblHelp
            // 
            this.lblHelp.AutoSize = true;
            this.lblHelp.Location = new System.Drawing.Point(10, 105);
            this.lblHelp.Name = "lblHelp";
            this.lblHelp.Size = new System.Drawing.Size(234, 13);
            this.lblHelp.TabIndex = 11;
            this.lblHelp.Text = "Hover over a menu item to view help information";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(194, 455);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(40, 13);
            this.lblVersion.TabIndex = 12;
            this.lblVersion.Text = "1.0.0.0";
            // 
            // btnLDAPQueryTester
            // 
            this.btnLDAPQueryTester.Location = new System.Drawing.Point(6, 19);
            this.btnLDAPQueryTester.Name = "btnLDAPQueryTester";
            this.btnLDAPQueryTester.Size = new System.Drawing.Size(220, 23);
            this.btnLDAPQueryTester.TabIndex = 6;
            this.btnLDAPQueryTester.Text = "LDAP Query Tester";
            this.btnLDAPQueryTester.UseVisualStyleBackColor = true;
            this.btnLDAPQueryTester.Click += new System.EventHandler(this.btnLDAPQueryTester_Click);
            this.btnLDAPQueryTester.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnLDAPQueryTester.MouseHover += new System.EventHandler(this.btn_MouseHover);
            // 
            // gbLicensing
            // 
            this.gbLicensing.Controls.Add(this.btnLicReqGen);
            this.gbLicensing.Location = new System.Drawing.Point(10, 125);
            this.gbLicensing.Name = "gbLicensing";
            this.gbLicensing.Size = new System.Drawing.Size(230, 51);
            this.gbLicensing.TabIndex = 21;
            this.gbLicensing.TabStop = false;
            this.gbLicensing.Text = "Licensing";
            // 
            // gbConfiguration
            // 
            this.gbConfiguration.Controls.Add(this.btnLDAPQueryTester);
            this.gbConfiguration.Controls.Add(this.btnSMTPTester);
            this.gbConfiguration.Controls.Add(this.btnEncrypterDecrypter);
            this.gbConfiguration.Controls.Add(this.btnPortTesting);
            this.gbConfiguration.Location = new System.Drawing.Point(10, 179);
            this.gbConfiguration.Name = "gbConfiguration";
            this.gbConfiguration.Size = new System.Drawing.Size(230, 136);
            this.gbConfiguration.TabIndex = 22;
            this.gbConfiguration.TabStop = false;
            this.gbConfiguration.Text = "Configuration";
            // 
            // frmSequenceToolkit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(246, 477);
            this.Controls.Add(this.gbConfiguration);
            this.Controls.Add(this.gbLicensing);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblHelp);
            this.Controls.Add(this.lblWelcome);
            this.Controls.Add(this.txtHelp);
            this.Controls.Add(this.lblMembers);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.pictureBoxLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmSequenceToolkit";
            this.Text = "Sequence Toolkit";
            this.Load += new System.EventHandler(this.frmSequenceToolkit_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            this.gbLicensing.ResumeLayout(false);
            this.gbConfiguration.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnEncrypterDecrypter;
        private System.Windows.Forms.PictureBox pictureBoxLogo;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnLicReqGen;
        private System.Windows.Forms.Button btnSMTPTester;
        private System.Windows.Forms.Button btnPortTesting;
        private System.Windows.Forms.LinkLabel lblMembers;
        private System.Windows.Forms.TextBox txtHelp;
        private System.Windows.Forms.Label lblWelcome;
        private System.Windows.Forms.Label lblHelp;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Button btnLDAPQueryTester;
        private System.Windows.Forms.GroupBox gbLicensing;
        private System.Windows.Forms.GroupBox gbConfiguration;
    }
}
