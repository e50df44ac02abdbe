namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// A control styled by a named skin.
    /// </summary>
    public interface ISkinnableControl
    {
        string Skin { get; set; }

        bool EnableEmbeddedSkins { get; set; }
    }
}
