namespace SelleZo.Rad.Web.UI
{
    /// <summary>How a rotator moves its items.</summary>
    public enum RotatorType
    {
    }
}
