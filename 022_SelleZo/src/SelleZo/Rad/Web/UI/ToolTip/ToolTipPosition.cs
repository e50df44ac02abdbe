namespace SelleZo.Rad.Web.UI
{
    /// <summary>Where a tooltip stands next to its target.</summary>
    public enum ToolTipPosition
    {
    }
}
