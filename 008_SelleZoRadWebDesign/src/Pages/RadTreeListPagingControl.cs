namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the tree list's pager.</summary>
    public class RadTreeListPagingControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "PagerStyle"; }
        }
    }
}
