namespace SelleZo.Rad.Web.Design
{
    partial class RadSocialShareWizardForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private RadTabPage radTabPage1;
        private MainButtons MainButtons;

        private RadTabPage radTabPage2;
        private CompactButtons CompactButtons;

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
        private void InitializeComponent()
        {
            this.radTabPage1 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.MainButtons = new SelleZo.Rad.Web.Design.MainButtons();
            this.radTabPage2 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.CompactButtons = new SelleZo.Rad.Web.Design.CompactButtons();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.radTabPage1.SuspendLayout();
            this.radTabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.radTabPage1);
            this.tabControl.Controls.Add(this.radTabPage2);
            // 
            // cancelFormButton
            // 
            this.cancelFormButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // okButton
            // 
            this.okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // applyButton
            // 
            this.applyButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // radTabPage1
            // 
            this.radTabPage1.Controls.Add(MainButtons);
            this.radTabPage1.Location = new System.Drawing.Point(186, 1);
            this.radTabPage1.Name = "radTabPage1";
            this.radTabPage1.Selected = true;
            this.radTabPage1.Size = new System.Drawing.Size(521, 328);
            this.radTabPage1.TabIndex = 0;
            this.radTabPage1.Text = "Main Buttons";
            // 
            // MainButtons
            // 
            this.MainButtons.Location = new System.Drawing.Point(0, 0);
            this.MainButtons.Name = "MainButtons";
            this.MainButtons.Size = new System.Drawing.Size(521, 328);
            this.MainButtons.TabIndex = 0;
            // 
            // radTabPage2
            // 
            this.radTabPage2.Controls.Add(CompactButtons);
            this.radTabPage2.Location = new System.Drawing.Point(186, 1);
            this.radTabPage2.Name = "radTabPage2";
            this.radTabPage2.Size = new System.Drawing.Size(521, 328);
            this.radTabPage2.TabIndex = 1;
            this.radTabPage2.Text = "Compact Buttons";
            // 
            // CompactButtons
            // 
            this.CompactButtons.Location = new System.Drawing.Point(0, 0);
            this.CompactButtons.Name = "CompactButtons";
            this.CompactButtons.Size = new System.Drawing.Size(521, 328);
            this.CompactButtons.TabIndex = 0;
            // 
            // RadSocialShareWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(734, 426);
            this.Name = "RadSocialShareWizardForm";
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.radTabPage1.ResumeLayout(false);
            this.radTabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
