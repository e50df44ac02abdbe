namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the tree list's export settings.</summary>
    public class RadTreeListExportSettingsControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "ExportSettings"; }
        }
    }
}
