namespace SelleZo.Rad.Web.UI.Editor.Content
{
    /// <summary>
    /// Cleans editor content before it is stored or shown.
    /// </summary>
    public interface IContentSanitizer
    {
        string Sanitize(string input);
    }
}
