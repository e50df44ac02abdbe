/*
 * Hosts the AJAX settings editor as the single "Ajax Settings" tab of the designer wizard, titled
 * after the edited component's type. The constructor hands the component to the editor once the
 * layout is built.
 */
using System.Web.UI;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.Design;

using EnvDTE;
using SelleZo.Rad.Web.UI;

using Control = System.Web.UI.Control;

namespace SelleZo.Rad.Web.Design
{
    public class RadAjaxManagerWizardForm : WizardTabControl
    {
        RadAjaxManagerDesigner _designer;
        private System.ComponentModel.IContainer components;
        private RadTabPage ajaxSettingsTab;
        private RadAjaxManagerAjaxSettingsControl RadAjaxManagerAjaxSettingsControl1;

        public override string Title
        {
            get
            {
                // Any component that is not a RadAjaxManager is titled as a proxy.
                if (this.Component is RadAjaxManager)
                {
                    return "RadAjaxManager";
                }
                return "RadAjaxManagerProxy";
            }
        }
        public RadAjaxManagerWizardForm(string selectedPage, RadAjaxManagerDesigner designer) : base(selectedPage, designer)
        {
            this._designer = designer;
            InitializeComponent();

            // Must follow InitializeComponent, which creates the editor control; a component that
            // is not a web Control is passed as null.
            RadAjaxManagerAjaxSettingsControl1.EditProperties((this.Component as Control));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ajaxSettingsTab = new SelleZo.Rad.Web.Design.RadTabPage();
            this.RadAjaxManagerAjaxSettingsControl1 = new SelleZo.Rad.Web.Design.RadAjaxManagerAjaxSettingsControl();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.ajaxSettingsTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.ajaxSettingsTab);
            this.tabControl.ItemSize = new System.Drawing.Size(100, 28);
            this.tabControl.Location = new System.Drawing.Point(6, 58);
            this.tabControl.Padding = new System.Windows.Forms.Padding(100, 1, 1, 1);
            this.tabControl.Size = new System.Drawing.Size(902, 448);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(794, 16);
            this.pictureBox1.Size = new System.Drawing.Size(112, 28);
            // 
            // cancelFormButton
            // 
            this.cancelFormButton.Location = new System.Drawing.Point(821, 512);
            this.cancelFormButton.Size = new System.Drawing.Size(87, 27);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(726, 512);
            this.okButton.Size = new System.Drawing.Size(87, 27);
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(632, 512);
            this.applyButton.Size = new System.Drawing.Size(87, 27);
            this.applyButton.Visible = false;
            // 
            // ajaxSettingsTab
            // 
            this.ajaxSettingsTab.Controls.Add(this.RadAjaxManagerAjaxSettingsControl1);
            this.ajaxSettingsTab.Location = new System.Drawing.Point(101, 1);
            this.ajaxSettingsTab.Name = "ajaxSettingsTab";
            this.ajaxSettingsTab.Selected = true;
            this.ajaxSettingsTab.Size = new System.Drawing.Size(784, 446);
            this.ajaxSettingsTab.TabIndex = 0;
            this.ajaxSettingsTab.Text = "Ajax Settings";
            // 
            // RadAjaxManagerAjaxSettingsControl1
            // 
            this.RadAjaxManagerAjaxSettingsControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.RadAjaxManagerAjaxSettingsControl1.Location = new System.Drawing.Point(0, 0);
            this.RadAjaxManagerAjaxSettingsControl1.Name = "RadAjaxManagerAjaxSettingsControl1";
            this.RadAjaxManagerAjaxSettingsControl1.Size = new System.Drawing.Size(781, 443);
            this.RadAjaxManagerAjaxSettingsControl1.TabIndex = 0;
            // 
            // RadAjaxManagerWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.ClientSize = new System.Drawing.Size(920, 551);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadAjaxManagerWizardForm";
            this.Text = "Configuration Wizard";
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ajaxSettingsTab.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
