namespace SelleZo.Rad.Web.UI
{
    /// <summary>The part of a dock the user drags it by.</summary>
    public enum DockHandle
    {
    }
}
