namespace SelleZo.Rad.Web.Design
{
    partial class RadDataFormWizardForm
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
            this.generalTab = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radDataFormGeneralControl1 = new SelleZo.Rad.Web.Design.RadDataFormGeneralControl();
            this.radTabPageLayout = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radDataFormLayoutControl1 = new SelleZo.Rad.Web.Design.RadDataFormLayoutControl();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.generalTab.SuspendLayout();
            this.radTabPageLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.generalTab);
            this.tabControl.Controls.Add(this.radTabPageLayout);
            this.tabControl.Location = new System.Drawing.Point(6, 58);
            this.tabControl.Size = new System.Drawing.Size(845, 381);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(709, 6);
            this.pictureBox1.Size = new System.Drawing.Size(136, 46);
            // 
            // cancelFormButton
            // 
            this.cancelFormButton.Location = new System.Drawing.Point(763, 451);
            this.cancelFormButton.Size = new System.Drawing.Size(87, 27);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(668, 451);
            this.okButton.Size = new System.Drawing.Size(87, 27);
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(574, 451);
            this.applyButton.Size = new System.Drawing.Size(87, 27);
            this.applyButton.Visible = false;
            // 
            // generalTab
            // 
            this.generalTab.Controls.Add(this.radDataFormGeneralControl1);
            this.generalTab.Location = new System.Drawing.Point(186, 1);
            this.generalTab.Name = "generalTab";
            this.generalTab.Size = new System.Drawing.Size(642, 379);
            this.generalTab.TabIndex = 2;
            this.generalTab.Text = "General Settings";
            // 
            // radDataFormGeneralControl1
            // 
            this.radDataFormGeneralControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radDataFormGeneralControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radDataFormGeneralControl1.Location = new System.Drawing.Point(0, 0);
            this.radDataFormGeneralControl1.Name = "radDataFormGeneralControl1";
            this.radDataFormGeneralControl1.Size = new System.Drawing.Size(642, 379);
            this.radDataFormGeneralControl1.TabIndex = 0;
            // 
            // radTabPageLayout
            // 
            this.radTabPageLayout.Controls.Add(this.radDataFormLayoutControl1);
            this.radTabPageLayout.Location = new System.Drawing.Point(186, 1);
            this.radTabPageLayout.Name = "radTabPageLayout";
            this.radTabPageLayout.Selected = true;
            this.radTabPageLayout.Size = new System.Drawing.Size(642, 379);
            this.radTabPageLayout.TabIndex = 3;
            this.radTabPageLayout.Text = "Layout";
            // 
            // radDataFormLayoutControl1
            // 
            this.radDataFormLayoutControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radDataFormLayoutControl1.Location = new System.Drawing.Point(0, 0);
            this.radDataFormLayoutControl1.Name = "radDataFormLayoutControl1";
            this.radDataFormLayoutControl1.Size = new System.Drawing.Size(608, 378);
            this.radDataFormLayoutControl1.TabIndex = 0;
            // 
            // RadDataFormWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(856, 492);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadDataFormWizardForm";
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.generalTab.ResumeLayout(false);
            this.radTabPageLayout.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private RadTabPage generalTab;
        private RadDataFormGeneralControl radDataFormGeneralControl1;
        private RadTabPage radTabPageLayout;
        private RadDataFormLayoutControl radDataFormLayoutControl1;
    }
}
