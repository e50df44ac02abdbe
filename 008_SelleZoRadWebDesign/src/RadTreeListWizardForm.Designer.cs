using System;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    using System.ComponentModel;

    public partial class RadTreeListWizardForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
       
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.functionalityTab = new RadTabPage();
            this.radTreeListPagingControl1 = new RadTreeListPagingControl();
            this.radTreeListStylesControl1 = new RadTreeListStylesControl();
            this.radTreeListGeneralControl1 = new RadTreeListGeneralControl();
            this.radTreeListClientSettingsControl1 = new RadTreeListClientSettingsControl();
            this.appearanceTab = new RadTabPage();
            this.GeneralTab = new RadTabPage();
            this.radTabPageClientSettings = new RadTabPage();
            this.radTabPageSorting = new RadTabPage();
            this.radTreeListSortingSettingsControl1 = new RadTreeListSortingSettingsControl();
            this.radTabPageValidation = new RadTabPage();
            this.radTreeListValidationSettingsControl1 = new RadTreeListValidationSettingsControl();
            this.radTabPageEditForm = new RadTabPage();
            this.radTreeListEditFormSettingsControl1 = new RadTreeListEditFormSettingsControl();
            this.radTabPageExportSettings = new RadTabPage();
            this.radTreeListExportSettingsControl1 = new RadTreeListExportSettingsControl();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.functionalityTab.SuspendLayout();
            this.appearanceTab.SuspendLayout();
            this.GeneralTab.SuspendLayout();
            this.radTabPageClientSettings.SuspendLayout();
            this.radTabPageSorting.SuspendLayout();
            this.radTabPageValidation.SuspendLayout();
            this.radTabPageEditForm.SuspendLayout();
            this.radTabPageExportSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.GeneralTab);
            this.tabControl.Controls.Add(this.functionalityTab);
            this.tabControl.Controls.Add(this.appearanceTab);
            this.tabControl.Controls.Add(this.radTabPageClientSettings);
            this.tabControl.Controls.Add(this.radTabPageSorting);
            this.tabControl.Controls.Add(this.radTabPageValidation);
            this.tabControl.Controls.Add(this.radTabPageEditForm);
            this.tabControl.Controls.Add(this.radTabPageExportSettings);
            this.tabControl.Location = new System.Drawing.Point(6, 59);
            this.tabControl.Size = new System.Drawing.Size(843, 452);
            this.tabControl.Text = "Sorting";
            this.tabControl.Leave += new EventHandler(this.wizardTabControl_Leave);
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
            this.applyButton.Visible = false;
            // 
            // functionalityTab
            // 
            this.functionalityTab.Controls.Add(this.radTreeListPagingControl1);
            this.functionalityTab.Location = new System.Drawing.Point(186, 1);
            this.functionalityTab.Name = "functionalityTab";
            this.functionalityTab.Size = new System.Drawing.Size(640, 450);
            this.functionalityTab.TabIndex = 1;
            this.functionalityTab.Text = "Paging";
            // 
            // radTreeListPagingControl1
            // 
            this.radTreeListPagingControl1.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.radTreeListPagingControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radTreeListPagingControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radTreeListPagingControl1.Location = new System.Drawing.Point(0, 0);
            this.radTreeListPagingControl1.Name = "radTreeListPagingControl1";
            this.radTreeListPagingControl1.Size = new System.Drawing.Size(640, 450);
            this.radTreeListPagingControl1.TabIndex = 1;
            // 
            // radTreeListStylesControl1
            // 
            this.radTreeListStylesControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radTreeListStylesControl1.Location = new System.Drawing.Point(0, 0);
            this.radTreeListStylesControl1.Name = "radTreeListStylesControl1";
            this.radTreeListStylesControl1.Size = new System.Drawing.Size(603, 447);
            this.radTreeListStylesControl1.TabIndex = 2;
            // 
            // radTreeListGeneralControl1
            // 
            this.radTreeListGeneralControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radTreeListGeneralControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radTreeListGeneralControl1.Location = new System.Drawing.Point(0, 0);
            this.radTreeListGeneralControl1.Name = "radTreeListGeneralControl1";
            this.radTreeListGeneralControl1.Size = new System.Drawing.Size(640, 450);
            this.radTreeListGeneralControl1.TabIndex = 10;
            // 
            // radTreeListClientSettingsControl1
            // 
            this.radTreeListClientSettingsControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radTreeListClientSettingsControl1.Location = new System.Drawing.Point(3, 3);
            this.radTreeListClientSettingsControl1.Name = "radTreeListClientSettingsControl1";
            this.radTreeListClientSettingsControl1.Size = new System.Drawing.Size(637, 443);
            this.radTreeListClientSettingsControl1.TabIndex = 3;
            // 
            // appearanceTab
            // 
            this.appearanceTab.Controls.Add(this.radTreeListStylesControl1);
            this.appearanceTab.Location = new System.Drawing.Point(186, 1);
            this.appearanceTab.Name = "appearanceTab";
            this.appearanceTab.Size = new System.Drawing.Size(640, 450);
            this.appearanceTab.TabIndex = 2;
            this.appearanceTab.Text = "Styles";
            // 
            // GeneralTab
            // 
            this.GeneralTab.Controls.Add(this.radTreeListGeneralControl1);
            this.GeneralTab.Location = new System.Drawing.Point(186, 1);
            this.GeneralTab.Name = "GeneralTab";
            this.GeneralTab.Selected = true;
            this.GeneralTab.Size = new System.Drawing.Size(640, 450);
            this.GeneralTab.TabIndex = 0;
            this.GeneralTab.Text = "General";
            // 
            // radTabPageClientSettings
            // 
            this.radTabPageClientSettings.Controls.Add(this.radTreeListClientSettingsControl1);
            this.radTabPageClientSettings.Location = new System.Drawing.Point(186, 1);
            this.radTabPageClientSettings.Name = "radTabPageClientSettings";
            this.radTabPageClientSettings.Size = new System.Drawing.Size(640, 450);
            this.radTabPageClientSettings.TabIndex = 3;
            this.radTabPageClientSettings.Text = "Client Settings";
            // 
            // radTabPageSorting
            // 
            this.radTabPageSorting.Controls.Add(this.radTreeListSortingSettingsControl1);
            this.radTabPageSorting.Location = new System.Drawing.Point(186, 1);
            this.radTabPageSorting.Name = "radTabPageSorting";
            this.radTabPageSorting.Size = new System.Drawing.Size(640, 450);
            this.radTabPageSorting.TabIndex = 4;
            this.radTabPageSorting.Text = "Sorting";
            // 
            // radTreeListSortingSettingsControl1
            // 
            this.radTreeListSortingSettingsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radTreeListSortingSettingsControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.radTreeListSortingSettingsControl1.Location = new System.Drawing.Point(0, 0);
            this.radTreeListSortingSettingsControl1.Name = "radTreeListSortingSettingsControl1";
            this.radTreeListSortingSettingsControl1.Size = new System.Drawing.Size(640, 450);
            this.radTreeListSortingSettingsControl1.TabIndex = 0;
            // 
            // radTabPageValidation
            // 
            this.radTabPageValidation.Controls.Add(this.radTreeListValidationSettingsControl1);
            this.radTabPageValidation.Location = new System.Drawing.Point(186, 1);
            this.radTabPageValidation.Name = "radTabPageValidation";
            this.radTabPageValidation.Size = new System.Drawing.Size(640, 450);
            this.radTabPageValidation.TabIndex = 5;
            this.radTabPageValidation.Text = "Validation";
            // 
            // radTreeListValidationSettingsControl1
            // 
            this.radTreeListValidationSettingsControl1.Location = new System.Drawing.Point(3, 3);
            this.radTreeListValidationSettingsControl1.Name = "radTreeListValidationSettingsControl1";
            this.radTreeListValidationSettingsControl1.Size = new System.Drawing.Size(521, 328);
            this.radTreeListValidationSettingsControl1.TabIndex = 0;
            // 
            // radTabPageEditForm
            // 
            this.radTabPageEditForm.Controls.Add(this.radTreeListEditFormSettingsControl1);
            this.radTabPageEditForm.Location = new System.Drawing.Point(186, 1);
            this.radTabPageEditForm.Name = "radTabPageEditForm";
            this.radTabPageEditForm.Size = new System.Drawing.Size(640, 450);
            this.radTabPageEditForm.TabIndex = 6;
            this.radTabPageEditForm.Text = "Edit From Settings";
            // 
            // radTreeListEditFormSettingsControl1
            // 
            this.radTreeListEditFormSettingsControl1.Location = new System.Drawing.Point(4, 4);
            this.radTreeListEditFormSettingsControl1.Name = "radTreeListEditFormSettingsControl1";
            this.radTreeListEditFormSettingsControl1.Size = new System.Drawing.Size(521, 328);
            this.radTreeListEditFormSettingsControl1.TabIndex = 0;
            // 
            // radTabPageExportSettings
            // 
            this.radTabPageExportSettings.Controls.Add(this.radTreeListExportSettingsControl1);
            this.radTabPageExportSettings.Location = new System.Drawing.Point(186, 1);
            this.radTabPageExportSettings.Name = "radTabPageExportSettings";
            this.radTabPageExportSettings.Size = new System.Drawing.Size(640, 450);
            this.radTabPageExportSettings.TabIndex = 7;
            this.radTabPageExportSettings.Text = "Export Settings";
            // 
            // radTreeListExportSettingsControl1
            // 
            this.radTreeListExportSettingsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radTreeListExportSettingsControl1.Location = new System.Drawing.Point(0, 0);
            this.radTreeListExportSettingsControl1.Name = "radTreeListExportSettingsControl1";
            this.radTreeListExportSettingsControl1.Size = new System.Drawing.Size(640, 450);
            this.radTreeListExportSettingsControl1.TabIndex = 0;
            // 
            // RadTreeListWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(859, 577);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadTreeListWizardForm";
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.functionalityTab.ResumeLayout(false);
            this.appearanceTab.ResumeLayout(false);
            this.GeneralTab.ResumeLayout(false);
            this.radTabPageClientSettings.ResumeLayout(false);
            this.radTabPageSorting.ResumeLayout(false);
            this.radTabPageValidation.ResumeLayout(false);
            this.radTabPageEditForm.ResumeLayout(false);
            this.radTabPageExportSettings.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private RadTabPage functionalityTab;
        private RadTreeListStylesControl radTreeListStylesControl1;
        internal RadTreeListPagingControl radTreeListPagingControl1;
        private RadTreeListGeneralControl radTreeListGeneralControl1;
        private RadTreeListClientSettingsControl radTreeListClientSettingsControl1;
        private RadTabPage appearanceTab;
        private RadTabPage GeneralTab;
        private RadTabPage radTabPageClientSettings;
        private RadTabPage radTabPageSorting;
        private RadTabPage radTabPageValidation;
        private RadTreeListSortingSettingsControl radTreeListSortingSettingsControl1;
        private RadTreeListValidationSettingsControl radTreeListValidationSettingsControl1;
        private RadTabPage radTabPageEditForm;
        private RadTreeListEditFormSettingsControl radTreeListEditFormSettingsControl1;
        private RadTabPage radTabPageExportSettings;
        private RadTreeListExportSettingsControl radTreeListExportSettingsControl1;

    }
}
