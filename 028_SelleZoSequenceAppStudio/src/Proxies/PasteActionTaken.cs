/*
 * Outcome of a paste: none, copy or move, numbered 0, 1 and 2 by default.
 */
namespace SelleZo.Sequence.AppStudio.Proxies
{
    public enum PasteActionTaken
    {
        None,
        Copy,
        Move
    }

}
