namespace SelleZo.Rad.Web.Design
{
    /// <summary>What a floated tile of the list view layout does with content larger than itself (a setting of the layout the designer writes; the layout file names it without the web controls' namespace).</summary>
    public enum ContentOverflowBehaviorType
    {
        Clip,
        AutoScroll
    }
}
