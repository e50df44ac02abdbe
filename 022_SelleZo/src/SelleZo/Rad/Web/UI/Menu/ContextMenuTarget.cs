namespace SelleZo.Rad.Web.UI
{
    /// <summary>An element a context menu opens on.</summary>
    public class ContextMenuTarget
    {
    }
}
