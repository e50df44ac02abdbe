namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the tree list's alternating item style.</summary>
    public class RadTreeListStylesControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "AlternatingItemStyle"; }
        }
    }
}
