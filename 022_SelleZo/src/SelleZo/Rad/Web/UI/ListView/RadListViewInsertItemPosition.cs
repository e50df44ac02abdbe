namespace SelleZo.Rad.Web.UI
{
    /// <summary>Where a list view shows its insert form: nowhere, before the records or after them.</summary>
    public enum RadListViewInsertItemPosition
    {
        None,
        FirstItem,
        LastItem
    }
}
