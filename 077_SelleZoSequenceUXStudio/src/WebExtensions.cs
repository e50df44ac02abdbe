namespace SelleZo.Sequence.UXStudio
{
    /// <summary>
    /// Where the studio's design-time web forms are: the views (AspMarkup, AspUrl) under the studio's
    /// folder of the site, "~/Web/UI/UXStudio" (its start page, Default.aspx, is opened there).
    /// </summary>
    internal static class WebExtensions
    {
        internal const string DesignTimeWebFormFolder = "~/Web/UI/UXStudio/Views";
    }
}
