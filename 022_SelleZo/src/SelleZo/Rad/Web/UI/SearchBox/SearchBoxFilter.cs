namespace SelleZo.Rad.Web.UI
{
    /// <summary>How a search box matches the typed text against its entries.</summary>
    public enum SearchBoxFilter
    {
    }
}
