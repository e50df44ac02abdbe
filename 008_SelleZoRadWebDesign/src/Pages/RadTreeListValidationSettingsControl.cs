namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the tree list's validation settings.</summary>
    public class RadTreeListValidationSettingsControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "ValidationSettings"; }
        }
    }
}
