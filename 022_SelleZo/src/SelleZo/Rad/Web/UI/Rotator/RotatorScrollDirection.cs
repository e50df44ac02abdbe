namespace SelleZo.Rad.Web.UI
{
    /// <summary>The directions a rotator scrolls its items in.</summary>
    public enum RotatorScrollDirection
    {
    }
}
