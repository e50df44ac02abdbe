namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the pivot grid's configuration panel settings.</summary>
    public class RadPivotGridConfigurationPanelSettingsControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "ConfigurationPanelSettings"; }
        }
    }
}
