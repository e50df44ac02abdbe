using System.ComponentModel.Design;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The persistence manager's configuration wizard: one tab of persistence settings (which
    /// controls' state is kept). OK closes it with Yes, which its designer asks for.
    /// </summary>
    public class RadPersistenceManagerWizardForm : WizardTabControl
    {
        private RadTabPage persistenceSettingsTab;
        private RadPersistenceManagerSettingsControl settingsControl;

        public RadPersistenceManagerWizardForm(string selectedPage, IDesigner designer)
            : base(selectedPage, designer)
        {
            persistenceSettingsTab = new RadTabPage();
            settingsControl = new RadPersistenceManagerSettingsControl();
            persistenceSettingsTab.Name = "persistenceSettingsTab";
            persistenceSettingsTab.Text = "Persistence Settings";
            persistenceSettingsTab.Selected = true;
            settingsControl.Dock = DockStyle.Fill;
            persistenceSettingsTab.Controls.Add(settingsControl);
            tabControl.Controls.Add(persistenceSettingsTab);
        }

        public override string Title
        {
            get { return "RadPersistenceManager"; }
        }

        protected override DialogResult AcceptResult
        {
            get { return DialogResult.Yes; }
        }
    }
}
