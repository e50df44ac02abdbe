/*
 * These are the values an item's ItemType takes; CreateItems chooses one for each item it builds.
 */
namespace SelleZo.Rad.Web.UI
{
    public enum RadListViewItemType
    {
        DataItem,
        AlternatingItem,
        EditItem,
        InsertItem,
        EmptyItem
    }
}
