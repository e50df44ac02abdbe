namespace SelleZo.Rad.Web.UI
{
    /// <summary>The direction a menu lays out its root items.</summary>
    public enum ItemFlow
    {
    }
}
