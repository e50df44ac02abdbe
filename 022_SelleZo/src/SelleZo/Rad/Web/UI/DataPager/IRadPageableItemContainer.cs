namespace SelleZo.Rad.Web.UI
{
    /// <summary>A control whose items a data pager pages (a data pager's PagedControlID names one).</summary>
    public interface IRadPageableItemContainer
    {
    }
}
