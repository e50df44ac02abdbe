/*
 * Hosts the RadDataForm wizard tabs and re-raises the tab control's SelectedIndexChanged as its
 * own SelectedTabChanged event for the pages to handle. It owns one settings object, which pages
 * reach through WizardSettings. Before changes are accepted, it asks the user to confirm
 * regenerating the form.
 */
using System;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadDataFormWizardForm : WizardTabControl
    {
        private readonly RadDataFormDesigner _designer;

        public RadDataFormDesigner DataFormDesigner { get { return _designer; } }

        public event EventHandler SelectedTabChanged;

        private RadDataFormWizardFormSettings _wizardSettings = null;

        public override string Title
        {
            get { return "RadDataForm"; }
        }

        public RadDataFormWizardForm(string selectedPage, RadDataFormDesigner designer)
            : base(selectedPage, designer)
        {
            _designer = designer;
            InitializeComponent();

            // Subscribed after InitializeComponent, once both tab pages have been added to
            // tabControl.
            this.tabControl.SelectedIndexChanged += this.wizardTabControl_SelectedIndexChanged;
        }

        void wizardTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copied to a local so the null check and the call use the same delegate list.
            var handler = SelectedTabChanged;
            if (handler != null)
                handler(this, e);
        }

        internal RadDataFormWizardFormSettings WizardSettings
        {
            // Created on first read and then reused, so every page works with the same instance.
            get { return _wizardSettings ?? (_wizardSettings = new RadDataFormWizardFormSettings()); }
        }

        protected override bool ShouldAcceptChanges()
        {
            // In the format string, {0} is a newline, {1} the control name and {2} the warning
            // text; answering No returns false and rejects the changes.
            DialogResult result = System.Windows.Forms.MessageBox.Show(string.Format("Regenerate {1}{0}{0}{2} Would you like to regenerate {1} with the settings you've chosen?", Environment.NewLine, "RadDataForm", "This action will reset RadDataForm keys, properties and templates and you will lose customizations you have made to RadDataForm."), "RadDataForm", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
            if (result == DialogResult.No)
                return false;

            return true;
        }
    }
}
