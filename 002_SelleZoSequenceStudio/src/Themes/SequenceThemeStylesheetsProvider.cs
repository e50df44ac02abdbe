/*
 * Default theme provider that keeps the base behaviour of adding no extra stylesheets.
 */
namespace SelleZo.Sequence.Studio.Themes
{
    internal class SequenceThemeStylesheetsProvider : BaseThemeStylesheetsProvider
    {
    }
}
