namespace SelleZo.Rad.Web.UI
{
    /// <summary>Where a scrolling tab strip shows its scroll buttons.</summary>
    public enum TabStripScrollButtonsPosition
    {
    }
}
