namespace SelleZo.Rad.Web.Design
{
    /// <summary>The kinds of pager the designer's wizards set up on a data pager (RadDataPagerModes makes its fields of one); the wizards' files name it without the web controls' namespace.</summary>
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
