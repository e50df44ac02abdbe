namespace SelleZo.Rad.Web.UI
{
    /// <summary>Where the tabs of a tab strip stand along it.</summary>
    public enum TabStripAlign
    {
    }
}
