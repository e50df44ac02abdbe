namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the tree list's edit form settings.</summary>
    public class RadTreeListEditFormSettingsControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "EditFormSettings"; }
        }
    }
}
