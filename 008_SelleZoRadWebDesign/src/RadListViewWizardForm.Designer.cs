namespace SelleZo.Rad.Web.Design
{
    partial class RadListViewWizardForm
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
            this.layoutTab = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radListViewLayoutControl1 = new RadListViewLayoutControl();
            this.functionalityTab = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radListViewFunctionalityContol1 = new RadListViewFunctionalityContol();
            this.generalTab = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radListViewGeneralControl1 = new RadListViewGeneralControl();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.layoutTab.SuspendLayout();
            this.functionalityTab.SuspendLayout();
            this.generalTab.SuspendLayout();
            this.SuspendLayout();

            //tabControl
            this.tabControl.Controls.Add(this.functionalityTab);
            this.tabControl.Controls.Add(this.generalTab);
            this.tabControl.Controls.Add(this.layoutTab);
            this.tabControl.Location = new System.Drawing.Point(6, 58);
            this.tabControl.Size = new System.Drawing.Size(845, 381);

            //pictureBox
            this.pictureBox1.Location = new System.Drawing.Point(709, 6);
            this.pictureBox1.Size = new System.Drawing.Size(136, 46);

            //Cancel
            this.cancelFormButton.Location = new System.Drawing.Point(763, 451);
            this.cancelFormButton.Size = new System.Drawing.Size(87, 27);

            //OK
            this.okButton.Location = new System.Drawing.Point(668, 451);
            this.okButton.Size = new System.Drawing.Size(87, 27);

            //Apply
            this.applyButton.Location = new System.Drawing.Point(574, 451);
            this.applyButton.Size = new System.Drawing.Size(87, 27);
            this.applyButton.Visible = false;

            // layoutTab
            this.layoutTab.Controls.Add(this.radListViewLayoutControl1);
            this.layoutTab.Location = new System.Drawing.Point(186, 1);
            this.layoutTab.Name = "layoutTab";
            this.layoutTab.Size = new System.Drawing.Size(642, 379);
            this.layoutTab.TabIndex = 0;
            this.layoutTab.Text = "Layouts and Appearance";
            // 
            // radListViewLayoutControl1
            // 
            this.radListViewLayoutControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radListViewLayoutControl1.Location = new System.Drawing.Point(5, 3);
            this.radListViewLayoutControl1.Name = "radListViewLayoutControl1";
            this.radListViewLayoutControl1.Size = new System.Drawing.Size(608, 378);
            this.radListViewLayoutControl1.TabIndex = 1;

            // functionalityTab
            this.functionalityTab.Controls.Add(this.radListViewFunctionalityContol1);
            this.functionalityTab.Location = new System.Drawing.Point(186, 1);
            this.functionalityTab.Name = "functionalityTab";
            this.functionalityTab.Size = new System.Drawing.Size(642, 379);
            this.functionalityTab.TabIndex = 1;
            this.functionalityTab.Text = "Functionality";
            // 
            // radListViewFunctionalityContol1
            // 
            this.radListViewFunctionalityContol1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radListViewFunctionalityContol1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radListViewFunctionalityContol1.Location = new System.Drawing.Point(0, 0);
            this.radListViewFunctionalityContol1.Name = "radListViewFunctionalityContol1";
            this.radListViewFunctionalityContol1.Size = new System.Drawing.Size(642, 379);
            this.radListViewFunctionalityContol1.TabIndex = 0;

            // generalTab
            this.generalTab.Controls.Add(this.radListViewGeneralControl1);
            this.generalTab.Location = new System.Drawing.Point(186, 1);
            this.generalTab.Name = "radTabPage1";
            this.functionalityTab.Selected = true;
            this.generalTab.Size = new System.Drawing.Size(642, 379);
            this.generalTab.TabIndex = 2;
            this.generalTab.Text = "General Settings";
            this.radListViewGeneralControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radListViewGeneralControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radListViewGeneralControl1.Location = new System.Drawing.Point(0, 0);
            this.radListViewGeneralControl1.Name = "radListViewGeneralControl1";
            this.radListViewGeneralControl1.Size = new System.Drawing.Size(642, 379);
            this.radListViewGeneralControl1.TabIndex = 0;
            
            //Wizard
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(856, 492);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadListViewWizardForm";
            
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.layoutTab.ResumeLayout(false);
            this.functionalityTab.ResumeLayout(false);
            this.generalTab.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private RadTabPage layoutTab;
        private RadTabPage functionalityTab;
        private RadListViewLayoutControl radListViewLayoutControl1;
        private RadListViewFunctionalityContol radListViewFunctionalityContol1;
        private RadTabPage generalTab;
        private RadListViewGeneralControl radListViewGeneralControl1;
    }
}
