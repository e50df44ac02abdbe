namespace SelleZo.Rad.Web.UI
{
    /// <summary>The client event that hides a tooltip.</summary>
    public enum ToolTipHideEvent
    {
    }
}
