namespace SelleZo.Rad.Web.UI
{
    /// <summary>Where a data form shows its insert form.</summary>
    public enum RadDataFormInsertItemPosition
    {
        None
    }
}
