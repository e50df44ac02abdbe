using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The OData wizard's second step: the data source's filtering, sorting and paging settings,
    /// edited in a property grid on the data source. The step can finish the wizard.
    /// </summary>
    public class FilteringPagingSorting : WizardStep, IWizardPage
    {
        private readonly PropertyGrid settingsGrid;

        public FilteringPagingSorting()
        {
            settingsGrid = new PropertyGrid();
            settingsGrid.Dock = DockStyle.Fill;
            settingsGrid.ToolbarVisible = false;
            Controls.Add(settingsGrid);
        }

        private ODataSourceWizardForm WizardForm
        {
            get { return Form as ODataSourceWizardForm; }
        }

        public void Initialize()
        {
            BindChildControls();
        }

        public override void BindChildControls()
        {
            FinishEnabled = true;
            BackwardsEnabled = true;
            settingsGrid.SelectedObject = WizardForm != null ? WizardForm.DataSourceComponent : null;
        }

        public void Save()
        {
        }
    }
}
