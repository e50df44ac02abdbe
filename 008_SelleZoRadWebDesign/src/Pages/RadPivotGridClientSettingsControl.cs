namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the pivot grid's client settings.</summary>
    public class RadPivotGridClientSettingsControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "ClientSettings"; }
        }
    }
}
