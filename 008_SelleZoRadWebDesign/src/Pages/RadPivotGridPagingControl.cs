namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the pivot grid's pager.</summary>
    public class RadPivotGridPagingControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "PagerStyle"; }
        }
    }
}
