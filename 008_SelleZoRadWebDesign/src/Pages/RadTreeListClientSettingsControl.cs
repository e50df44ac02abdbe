namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the tree list's client settings.</summary>
    public class RadTreeListClientSettingsControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "ClientSettings"; }
        }
    }
}
