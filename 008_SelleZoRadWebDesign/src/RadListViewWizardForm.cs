/*
 * Hosts the RadListView wizard as a tabbed dialog with functionality, general and layout pages,
 * and owns the one settings object those pages share. Selection changes on the tab control are
 * re-raised as SelectedTabChanged, which the pages subscribe to in Initialize. Before changes are
 * accepted the user must confirm a regeneration prompt.
 */
using System;
using SelleZo.Rad.Web.UI;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadListViewWizardForm : WizardTabControl
    {
        private readonly RadListViewDesigner _designer;
        private RadListViewWizardFormSettings _wizardSettings;

        /// <summary>
        /// Raised with this form as sender whenever the tab control's selected index changes.
        /// </summary>
        public event EventHandler SelectedTabChanged;

        public override string Title
        {
            get
            {
                return "RadListView";
            }
        }

        public RadListViewDesigner TreeListDesigner
        {
            get { return _designer; }
        }

        public RadListViewWizardForm(string selectedPage, RadListViewDesigner designer)
            :
            base(selectedPage, designer)
        {
            _designer = designer;
            InitializeComponent();
            tabControl.SelectedIndexChanged += wizardTabControl_SelectedIndexChanged;
        }

        private void wizardTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedTabChanged != null)
                SelectedTabChanged(this, e);
        }

        internal RadListViewWizardFormSettings WizardSettings
        {
            get
            {
                // Created on first use and returned on every later call, so all pages read and
                // write the same settings object.
                return _wizardSettings ??
                       (_wizardSettings = new RadListViewWizardFormSettings());
            }
        }

        protected override bool ShouldAcceptChanges()
        {
            // String.Format with no arguments returns the text unchanged; answering No returns
            // false and the changes are not accepted.
            if (MessageBox.Show(String.Format(
                  "Regenerate RadListView\r\n\r\nThis action will reset RadListView keys, properties and templates and you will lose customizations you have made to RadListView. Would you like to regenerate RadListView with the settings you've chosen?"),
                  "RadListView", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No)
            {
                return false;
            }

            return true;
        }
    }
}
