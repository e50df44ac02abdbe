/*
 * Tabbed wizard form for RadTreeList. When the user moves between the Paging tab (index 1) and the
 * Styles tab (index 2), it saves the page being left and reinitializes the page being shown, then
 * raises SelectedTabChanged for the wizard pages. It also lazily creates the settings object that
 * those pages share.
 */
using System;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadTreeListWizardForm : WizardTabControl
    {
        private readonly RadTreeListDesigner _designer;

        private RadTreeListWizardFormSettings _wizardSettings;
        public event EventHandler SelectedTabChanged;

        public override string Title
        {
            get
            {
                return "RadTreeList";
            }
        }

        public RadTreeListWizardForm(string selectedPage, RadTreeListDesigner designer)
            : base(selectedPage, designer)
        {
            this._designer = designer;
            // Builds the tab pages before the selection handler is attached, so the handler can
            // index TabPages.
            InitializeComponent();
            this.tabControl.SelectedIndexChanged += new EventHandler(wizardTabControl_SelectedIndexChanged);
        }

        void wizardTabControl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
                // Index 1 is the Paging tab. The styles page is saved before the paging page
                // reloads.
                if ((sender as RadTabControl).TabPages[1].Selected)
                {
                    this.radTreeListStylesControl1.Save();
                    this.radTreeListPagingControl1.Initialize();
                }

                // Index 2 is the Styles tab. The paging page is saved before the styles page
                // reloads.
                if ((sender as RadTabControl).TabPages[2].Selected)
                {
                    this.radTreeListPagingControl1.Save();
                    this.radTreeListStylesControl1.Initialize();
                }

            var handler = SelectedTabChanged;
            // Raised after the saves and reloads, so subscribed pages refresh against the updated
            // state.
            if (handler != null) handler(this, e);
        }

        internal RadTreeListWizardFormSettings WizardSettings
        {
            get
            {
                // Created on first access and reused afterwards; every page reaches it through
                // WizardFormSettings.
                return _wizardSettings ?? (_wizardSettings = new RadTreeListWizardFormSettings());
            }
        }

        private void wizardTabControl_Leave(object sender, System.EventArgs e)
        {
            // If the focus leaves the tab control while Styles is selected, the paging page is
            // reinitialized.
            if ((sender as RadTabControl).TabPages[2].Selected)
            {
                this.radTreeListPagingControl1.Initialize();
            }
        }
    }
}
