namespace SelleZo.Rad.Web.UI
{
    /// <summary>The kinds of pager a pivot grid shows.</summary>
    public enum PivotGridPagerMode
    {
    }
}
