namespace SelleZo.Rad.Web.UI
{
    /// <summary>The kinds of pager a pageable control shows.</summary>
    public enum PagerMode
    {
        None,
        NextPrev,
        Numeric,
        NextPrevAndNumeric,
        Advanced,
        NextPrevNumericAndAdvanced,
        Slider
    }
}
