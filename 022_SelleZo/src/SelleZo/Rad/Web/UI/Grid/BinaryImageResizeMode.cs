namespace SelleZo.Rad.Web.UI
{
    /// <summary>How a binary image column fits the image to its size.</summary>
    public enum BinaryImageResizeMode
    {
    }
}
