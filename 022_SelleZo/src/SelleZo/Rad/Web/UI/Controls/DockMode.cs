namespace SelleZo.Rad.Web.UI
{
    /// <summary>Whether a dock floats, stays docked in a zone, or both.</summary>
    public enum DockMode
    {
    }
}
