namespace SelleZo.Rad.Web.Design
{
    partial class RadPivotGridWizardForm
	{
		#region Private Fields
        private System.ComponentModel.IContainer components = null;

		private RadTabPage functionalityTab;
        private RadPivotGridStylesControl radPivotGridStylesControl1;
        internal RadPivotGridPagingControl radPivotGridPagingControl1;
		#endregion

        private RadTabPage GeneralTab;


        private RadPivotGridGeneralControl radPivotGridGeneralControl1;



        private RadTabPage radTabPageClientSettings;

        private RadPivotGridClientSettingsControl radPivotGridClientSettingsControl1;
        private RadTabPage appearanceTab;
        private RadTabPage radTabPageZones;
        private RadPivotGridZonesControl radPivotGridZonesControl1;
        private RadTabPage RadTabPageConfigurationPanelSettings;
        private RadTabPage radTabPageTotalsSettings;
        private RadPivotGridConfigurationPanelSettingsControl radPivotGridConfigurationPanelSettingsControl1;
        private RadPivotGridTotalsSettingsControl radPivotGridTotalsSettingsControl1;

	    /// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
            this.functionalityTab = new RadTabPage();
            this.radPivotGridPagingControl1 = new SelleZo.Rad.Web.Design.RadPivotGridPagingControl();
            this.radPivotGridStylesControl1 = new SelleZo.Rad.Web.Design.RadPivotGridStylesControl();
            this.radPivotGridGeneralControl1 = new SelleZo.Rad.Web.Design.RadPivotGridGeneralControl();
            this.radPivotGridClientSettingsControl1 = new SelleZo.Rad.Web.Design.RadPivotGridClientSettingsControl();
            this.appearanceTab = new RadTabPage();
            this.GeneralTab = new RadTabPage();
            this.radTabPageClientSettings = new RadTabPage();
            this.radTabPageZones = new RadTabPage();
            this.radPivotGridZonesControl1 = new SelleZo.Rad.Web.Design.RadPivotGridZonesControl();
            this.RadTabPageConfigurationPanelSettings = new RadTabPage();
            this.radTabPageTotalsSettings = new RadTabPage();
            this.radPivotGridConfigurationPanelSettingsControl1 = new SelleZo.Rad.Web.Design.RadPivotGridConfigurationPanelSettingsControl();
            this.radPivotGridTotalsSettingsControl1 = new SelleZo.Rad.Web.Design.RadPivotGridTotalsSettingsControl();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.functionalityTab.SuspendLayout();
            this.appearanceTab.SuspendLayout();
            this.GeneralTab.SuspendLayout();
            this.radTabPageClientSettings.SuspendLayout();
            this.radTabPageZones.SuspendLayout();
            this.RadTabPageConfigurationPanelSettings.SuspendLayout();
            this.radTabPageTotalsSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.GeneralTab);
            this.tabControl.Controls.Add(this.functionalityTab);
            this.tabControl.Controls.Add(this.appearanceTab);
            this.tabControl.Controls.Add(this.radTabPageZones);
            this.tabControl.Controls.Add(this.radTabPageClientSettings);
            this.tabControl.Controls.Add(this.RadTabPageConfigurationPanelSettings);
            this.tabControl.Controls.Add(this.radTabPageTotalsSettings);
            this.tabControl.Location = new System.Drawing.Point(6, 59);
            this.tabControl.Size = new System.Drawing.Size(843, 452);
            this.tabControl.Leave += new System.EventHandler(this.wizardTabControl_Leave);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(737, 16);
            this.pictureBox1.Size = new System.Drawing.Size(112, 28);
            // 
            // cancelFormButton
            // 
            this.cancelFormButton.Location = new System.Drawing.Point(733, 533);
            this.cancelFormButton.Size = new System.Drawing.Size(87, 27);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(638, 533);
            this.okButton.Size = new System.Drawing.Size(87, 27);
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(544, 533);
            this.applyButton.Size = new System.Drawing.Size(87, 27);
            // 
            // functionalityTab
            // 
            this.functionalityTab.Controls.Add(this.radPivotGridPagingControl1);
            this.functionalityTab.Location = new System.Drawing.Point(186, 1);
            this.functionalityTab.Name = "functionalityTab";
            this.functionalityTab.Size = new System.Drawing.Size(640, 450);
            this.functionalityTab.TabIndex = 1;
            this.functionalityTab.Text = "Paging";
            // 
            // radPivotGridPagingControl1
            // 
            this.radPivotGridPagingControl1.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.radPivotGridPagingControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radPivotGridPagingControl1.Location = new System.Drawing.Point(3, 3);
            this.radPivotGridPagingControl1.Name = "radPivotGridPagingControl1";
            this.radPivotGridPagingControl1.Size = new System.Drawing.Size(448, 318);
            this.radPivotGridPagingControl1.TabIndex = 1;
            // 
            // radPivotGridStylesControl1
            // 
            this.radPivotGridStylesControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radPivotGridStylesControl1.Location = new System.Drawing.Point(0, 0);
            this.radPivotGridStylesControl1.Name = "radPivotGridStylesControl1";
            this.radPivotGridStylesControl1.Size = new System.Drawing.Size(603, 447);
            this.radPivotGridStylesControl1.TabIndex = 2;
            // 
            // radPivotGridGeneralControl1
            // 
            this.radPivotGridGeneralControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radPivotGridGeneralControl1.Location = new System.Drawing.Point(3, 3);
            this.radPivotGridGeneralControl1.Name = "radPivotGridGeneralControl1";
            this.radPivotGridGeneralControl1.Size = new System.Drawing.Size(601, 443);
            this.radPivotGridGeneralControl1.TabIndex = 10;
            // 
            // radPivotGridClientSettingsControl1
            // 
            this.radPivotGridClientSettingsControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radPivotGridClientSettingsControl1.Location = new System.Drawing.Point(3, 3);
            this.radPivotGridClientSettingsControl1.Name = "radPivotGridClientSettingsControl1";
            this.radPivotGridClientSettingsControl1.Size = new System.Drawing.Size(601, 443);
            this.radPivotGridClientSettingsControl1.TabIndex = 3;
            // 
            // appearanceTab
            // 
            this.appearanceTab.Controls.Add(this.radPivotGridStylesControl1);
            this.appearanceTab.Location = new System.Drawing.Point(186, 1);
            this.appearanceTab.Name = "appearanceTab";
            this.appearanceTab.Size = new System.Drawing.Size(640, 450);
            this.appearanceTab.TabIndex = 2;
            this.appearanceTab.Text = "Styles";
            // 
            // GeneralTab
            // 
            this.GeneralTab.Controls.Add(this.radPivotGridGeneralControl1);
            this.GeneralTab.Location = new System.Drawing.Point(186, 1);
            this.GeneralTab.Name = "GeneralTab";
            this.GeneralTab.Size = new System.Drawing.Size(640, 450);
            this.GeneralTab.TabIndex = 0;
            this.GeneralTab.Text = "General";
            // 
            // radTabPageClientSettings
            // 
            this.radTabPageClientSettings.Controls.Add(this.radPivotGridClientSettingsControl1);
            this.radTabPageClientSettings.Location = new System.Drawing.Point(186, 1);
            this.radTabPageClientSettings.Name = "radTabPageClientSettings";
            this.radTabPageClientSettings.Size = new System.Drawing.Size(640, 450);
            this.radTabPageClientSettings.TabIndex = 3;
            this.radTabPageClientSettings.Text = "Client Settings";
            // 
            // radTabPageZones
            // 
            this.radTabPageZones.Controls.Add(this.radPivotGridZonesControl1);
            this.radTabPageZones.Location = new System.Drawing.Point(186, 1);
            this.radTabPageZones.Name = "radTabPageZones";
            this.radTabPageZones.Size = new System.Drawing.Size(640, 450);
            this.radTabPageZones.TabIndex = 4;
            this.radTabPageZones.Text = "Zones";
            // 
            // radPivotGridZonesControl1
            // 
            this.radPivotGridZonesControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radPivotGridZonesControl1.Location = new System.Drawing.Point(3, 2);
            this.radPivotGridZonesControl1.Name = "radPivotGridZonesControl1";
            this.radPivotGridZonesControl1.Size = new System.Drawing.Size(603, 428);
            this.radPivotGridZonesControl1.TabIndex = 0;
            // 
            // RadTabPageConfigurationPanelSettings
            // 
            this.RadTabPageConfigurationPanelSettings.Controls.Add(this.radPivotGridConfigurationPanelSettingsControl1);
            this.RadTabPageConfigurationPanelSettings.Location = new System.Drawing.Point(186, 1);
            this.RadTabPageConfigurationPanelSettings.Name = "RadTabPageConfigurationPanelSettings";
            this.RadTabPageConfigurationPanelSettings.Size = new System.Drawing.Size(640, 450);
            this.RadTabPageConfigurationPanelSettings.TabIndex = 5;
            this.RadTabPageConfigurationPanelSettings.Text = "Configuration Panel Settings";
            // 
            // radTabPageTotalsSettings
            // 
            this.radTabPageTotalsSettings.Controls.Add(this.radPivotGridTotalsSettingsControl1);
            this.radTabPageTotalsSettings.Location = new System.Drawing.Point(186, 1);
            this.radTabPageTotalsSettings.Name = "radTabPageTotalsSettings";
            this.GeneralTab.Selected = true;
            this.radTabPageTotalsSettings.Size = new System.Drawing.Size(640, 450);
            this.radTabPageTotalsSettings.TabIndex = 6;
            this.radTabPageTotalsSettings.Text = "Totals Settings";
            // 
            // radPivotGridConfigurationPanelSettingsControl1
            // 
            this.radPivotGridConfigurationPanelSettingsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radPivotGridConfigurationPanelSettingsControl1.Location = new System.Drawing.Point(0, 0);
            this.radPivotGridConfigurationPanelSettingsControl1.Name = "radPivotGridConfigurationPanelSettingsControl1";
            this.radPivotGridConfigurationPanelSettingsControl1.Size = new System.Drawing.Size(640, 450);
            this.radPivotGridConfigurationPanelSettingsControl1.TabIndex = 0;
            // 
            // radPivotGridTotalsSettingsControl1
            // 
            this.radPivotGridTotalsSettingsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radPivotGridTotalsSettingsControl1.Location = new System.Drawing.Point(0, 0);
            this.radPivotGridTotalsSettingsControl1.Name = "radPivotGridTotalsSettingsControl1";
            this.radPivotGridTotalsSettingsControl1.Size = new System.Drawing.Size(640, 450);
            this.radPivotGridTotalsSettingsControl1.TabIndex = 0;
            // 
            // RadPivotGridWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(859, 577);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadPivotGridWizardForm";
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.functionalityTab.ResumeLayout(false);
            this.appearanceTab.ResumeLayout(false);
            this.GeneralTab.ResumeLayout(false);
            this.radTabPageClientSettings.ResumeLayout(false);
            this.radTabPageZones.ResumeLayout(false);
            this.RadTabPageConfigurationPanelSettings.ResumeLayout(false);
            this.radTabPageTotalsSettings.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
	}
}
