namespace SelleZo.Rad.Web.UI
{
    /// <summary>Where a skin manager keeps the skin the user chose.</summary>
    public enum RadSkinManagerPersistenceMode
    {
    }
}
