namespace SelleZo.Rad.Web.UI
{
    /// <summary>What a tooltip is placed relative to: its target, the mouse or the browser window.</summary>
    public enum ToolTipRelativeDisplay
    {
    }
}
