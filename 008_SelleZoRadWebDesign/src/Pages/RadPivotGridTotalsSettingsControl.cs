namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the pivot grid's totals settings.</summary>
    public class RadPivotGridTotalsSettingsControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "TotalsSettings"; }
        }
    }
}
