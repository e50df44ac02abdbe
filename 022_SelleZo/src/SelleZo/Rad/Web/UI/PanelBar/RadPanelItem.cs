using System;
using System.Collections;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>An item of a panel bar: a header with child items or a content template.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadPanelItem : ControlItem, IControlItemContainer
    {
        private RadPanelItemCollection items;

        /// <summary>The item's child items.</summary>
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

        /// <summary>What the item shows instead of its text and child items.</summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadPanelItem))]
        public ITemplate ItemTemplate { get; set; }

        /// <summary>What the item shows when expanded, instead of child items.</summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadPanelItem))]
        public ITemplate ContentTemplate { get; set; }

        /// <summary>What the item's header shows instead of its text.</summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadPanelItem))]
        public ITemplate HeaderTemplate { get; set; }

        /// <summary>
        /// Throws when the item has a content template together with child items or an item
        /// template, which it cannot show at once.
        /// </summary>
        public void VerifyTemplatesConsistencyWithException()
        {
            if (ContentTemplate != null && (ItemTemplate != null || Items.Count > 0))
            {
                throw new InvalidOperationException(string.Format("The item '{0}' has a ContentTemplate together with child items or an ItemTemplate.", Text));
            }
        }
    }
}
