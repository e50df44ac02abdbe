namespace SelleZo.Rad.Web.UI
{
    /// <summary>What a tile does with content larger than itself.</summary>
    public enum ContentOverflowBehaviorType
    {
        Clip,
        AutoScroll
    }
}
