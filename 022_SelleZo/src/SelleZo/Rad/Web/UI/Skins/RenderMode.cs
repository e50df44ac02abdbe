namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// How a control renders its markup.
    /// </summary>
    public enum RenderMode
    {
        Classic = 0,
        Lightweight = 1,
        Mobile = 2,
        Auto = 3
    }
}
