namespace SelleZo.Rad.Web.UI
{
    /// <summary>The client event that shows a tooltip.</summary>
    public enum ToolTipShowEvent
    {
    }
}
