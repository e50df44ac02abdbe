namespace SelleZo.Rad.Web.UI
{
    /// <summary>An item that can show an edit form: a record's item or the insert form.</summary>
    public class RadListViewEditableItem : RadListViewItem
    {
        public RadListViewEditableItem(RadListView ownerListView)
            : base(ownerListView)
        {
        }
    }
}
