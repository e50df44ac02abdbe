using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A panel bar: items that expand to show their child items or their content.</summary>
    [EmbeddedSkin("PanelBar")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadPanelBar : RadWebControl, IControlItemContainer
    {
        private RadPanelItemCollection items;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RadPanelItemCollection Items
        {
            get { return items ?? (items = new RadPanelItemCollection(this)); }
        }

        IList IControlItemContainer.Items
        {
            get { return Items; }
        }

        /// <summary>All items, each followed by its child items.</summary>
        public IList<RadPanelItem> GetAllItems()
        {
            return GetAllChildren<RadPanelItem>();
        }

        /// <summary>All items of the given kind, each followed by its child items.</summary>
        public IList<T> GetAllChildren<T>() where T : ControlItem
        {
            List<T> all = new List<T>();
            AddItems(Items, all);
            return all;
        }

        private static void AddItems<T>(RadPanelItemCollection items, List<T> all) where T : ControlItem
        {
            foreach (RadPanelItem item in items)
            {
                T found = item as T;
                if (found != null)
                {
                    all.Add(found);
                }
                AddItems(item.Items, all);
            }
        }
    }
}
