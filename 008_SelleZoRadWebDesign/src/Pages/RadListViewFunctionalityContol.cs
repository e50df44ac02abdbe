using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The list view wizard's functionality page: the wizard's settings (selection, deletes,
    /// updates, paging, pager mode, insert position) that the layout page applies to the list view.
    /// </summary>
    public class RadListViewFunctionalityContol : RadListViewWizardControl
    {
        private readonly PropertyGrid settingsGrid;

        public RadListViewFunctionalityContol()
        {
            settingsGrid = SettingsGrid.Create(this);
        }

        public override void Initialize()
        {
            base.Initialize();
            settingsGrid.SelectedObject = WizardFormSettings;
        }
    }
}
