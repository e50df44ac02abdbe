namespace SelleZo.Rad.Web.UI
{
    /// <summary>The kinds of pager a tree list shows.</summary>
    public enum TreeListPagerMode
    {
    }
}
