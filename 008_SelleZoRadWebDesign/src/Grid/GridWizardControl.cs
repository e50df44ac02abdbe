using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base of the grid wizard's pages: they edit the grid, or the table view picked in the wizard
    /// (<see cref="ActiveTableView"/>), in place, and fill their fields in
    /// <see cref="LoadSettings"/>, which the wizard calls when the page opens and whenever another
    /// table view is picked.
    /// </summary>
    public class GridWizardControl : WizardPage, IWizardPage
    {
        /// <summary>The grid wizard the page is on.</summary>
        internal GridWizardForm WizardForm
        {
            get { return Form as GridWizardForm; }
        }

        /// <summary>The grid the wizard edits.</summary>
        public RadGrid GridComponent
        {
            get { return (RadGrid)Component; }
        }

        /// <summary>The table view picked in the wizard; null while the grid itself is picked.</summary>
        public GridTableView ActiveTableView
        {
            get
            {
                GridWizardForm form = WizardForm;
                return form != null ? form.ActiveTableView : null;
            }
        }

        public bool IsTableViewActive
        {
            get { return ActiveTableView != null; }
        }

        public virtual void LoadSettings()
        {
        }

        public void Initialize()
        {
            LoadSettings();
        }

        /// <summary>The pages write to the grid as they are edited, so there is nothing left to save.</summary>
        public void Save()
        {
        }
    }
}
