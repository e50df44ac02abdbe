namespace SelleZo.Rad.Web.UI
{
    /// <summary>The item that holds the insert form (InsertItemTemplate).</summary>
    public class RadListViewInsertItem : RadListViewEditableItem
    {
        public RadListViewInsertItem(RadListView ownerListView)
            : base(ownerListView)
        {
        }
    }
}
