namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the pivot grid's fields and the zones they are in.</summary>
    public class RadPivotGridZonesControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "Fields"; }
        }
    }
}
