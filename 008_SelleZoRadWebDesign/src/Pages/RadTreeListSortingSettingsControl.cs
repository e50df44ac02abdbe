namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the tree list's sorting settings.</summary>
    public class RadTreeListSortingSettingsControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "SortingSettings"; }
        }
    }
}
