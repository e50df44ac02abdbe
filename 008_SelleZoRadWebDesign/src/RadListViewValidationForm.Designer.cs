using System;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    [Obsolete("This class is part of old RadListView design time")]
    public partial class RadListViewValidationForm : Form
    {
        protected RadListViewDesigner ListViewDesigner { get; set; }

        private SelleZo.Rad.Web.UI.RadListView ListView
        {
            get
            {
                return ListViewDesigner.Component as SelleZo.Rad.Web.UI.RadListView;

            }
        }

        public RadListViewValidationForm()
        {
            InitializeComponent();
        }

        public bool ShowForm(RadListViewDesigner listViewDesigner)
        {
            ListViewDesigner = listViewDesigner;
            RefreshControlValues();
            return this.ShowDialog() == DialogResult.OK;
        }

        protected virtual void RefreshControlValues()
        {
            SelleZo.Rad.Web.UI.RadListViewValidationSettings validationSettings = ListView.ValidationSettings;

            chbValidationEnabled.Checked = validationSettings.EnableValidation;
            txtValidationGroup.Enabled = txtCommandsToValidate.Enabled = chbValidationEnabled.Checked;
            txtValidationGroup.Text = validationSettings.ValidationGroup;
            txtCommandsToValidate.Text = String.Join(" ", validationSettings.CommandsToValidate);
        }

        void RadListViewAdvancedLayoutForm_Activated(object sender, EventArgs e)
        {
        }

        public void FillSettings(ListViewValidationFormResult validationSettings)
        {
            validationSettings.EnableValidation = chbValidationEnabled.Checked;
            validationSettings.ValidationGroup = txtValidationGroup.Text.Trim();
            string commands = txtCommandsToValidate.Text;
            validationSettings.CommandsToValidate = (!String.IsNullOrEmpty(commands)) ? commands.Trim().Split(new char[] { ' ' }) : new string[] { };
        }

        private void chbValidationEnabled_CheckedChanged(object sender, EventArgs e)
        {
            txtValidationGroup.Enabled = txtCommandsToValidate.Enabled = chbValidationEnabled.Checked;
        }

    }
}
