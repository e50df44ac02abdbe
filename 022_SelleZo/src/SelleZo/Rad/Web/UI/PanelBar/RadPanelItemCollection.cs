using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The items of a panel bar or the child items of an item; an item added to them has them as its container.</summary>
    public class RadPanelItemCollection : Collection<RadPanelItem>
    {
        private readonly IControlItemContainer owner;

        public RadPanelItemCollection(IControlItemContainer owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, RadPanelItem item)
        {
            item.ItemContainer = owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, RadPanelItem item)
        {
            item.ItemContainer = owner;
            base.SetItem(index, item);
        }
    }
}
