namespace SelleZo.Rad.Web.Design
{
    /// <summary>Wizard page that edits the pivot grid's item style.</summary>
    public class RadPivotGridStylesControl : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "ItemStyle"; }
        }
    }
}
