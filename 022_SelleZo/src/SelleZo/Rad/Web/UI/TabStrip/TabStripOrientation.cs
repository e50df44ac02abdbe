namespace SelleZo.Rad.Web.UI
{
    /// <summary>The side and direction a tab strip lays out its tabs.</summary>
    public enum TabStripOrientation
    {
    }
}
