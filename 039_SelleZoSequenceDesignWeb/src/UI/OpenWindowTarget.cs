/*
 * Targets for opening a window, with None as the default value 0.
 */
namespace SelleZo.Sequence.Design.Web.UI
{
    public enum OpenWindowTarget
    {
        None,
        Blank,
        Media,
        Parent,
        Search,
        Self,
        Top
    }
}
