using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The data form wizard's general page: the wizard's settings (selection, deletes, updates,
    /// paging, pager mode, insert position) that the layout page applies to the data form.
    /// </summary>
    public class RadDataFormGeneralControl : RadDataFormWizardControl
    {
        private readonly PropertyGrid settingsGrid;

        public RadDataFormGeneralControl()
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
