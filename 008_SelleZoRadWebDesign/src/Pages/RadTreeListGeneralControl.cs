namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the tree list.</summary>
    public class RadTreeListGeneralControl : ComponentPropertyPage
    {
    }
}
