namespace SelleZo.Rad.Web.Design.Editor
{
    /// <summary>The editor wizard's page of the font sizes the editor offers (its FontSizes).</summary>
    public class EditorFontSizes : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "FontSizes"; }
        }
    }
}
