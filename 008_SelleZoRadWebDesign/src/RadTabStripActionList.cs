/*
 * Extends the hierarchical item list for tab strips with a link to a multipage control and five
 * layout properties. ActionItems is rebuilt on each read, and the "Add RadMultiPage" action
 * appears only while no multipage ID is set. AddMultiPage places a new multipage control right
 * after the tab strip and stores its ID through the MultiPageID property. That property's
 * converter offers only RadMultiPage controls as choices. Every setter writes through the tab
 * strip's property descriptor.
 */
using System.ComponentModel;
using System.ComponentModel.Design;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// RadTabStrip action list class
    /// </summary>
    class RadTabStripActionList : HierarchicalControlItemContainerActionList<RadTab>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadTabStripActionList"/> class.
        /// </summary>
        /// <param name="designer">The designer.</param>
        /// <param name="component">The component.</param>
        public RadTabStripActionList(RadTabStripDesigner designer, IComponent component)
            : base(designer, component)
        {
        }

        /// <summary>
        /// Gets the current action items.
        /// </summary>
        protected override DesignerActionItemCollection ActionItems
        {
            get
            {
                // Adds to the collection returned by the base, so the tab-strip items follow the
                // inherited ones.
                DesignerActionItemCollection items = base.ActionItems;
                items.Add(new DesignerActionPropertyItem("MultiPageID", "Related RadMultiPage"));

                // Null and empty IDs are treated alike. Once an ID is set, the add action
                // disappears on the next rebuild.
                if (string.IsNullOrEmpty(TabStrip.MultiPageID))
                    items.Add(new DesignerActionMethodItem(this, "AddMultiPage", "Add RadMultiPage"));

                items.Add(new DesignerActionPropertyItem("Align", "Align"));

                items.Add(new DesignerActionPropertyItem("Orientation", "Orientation"));

                items.Add(new DesignerActionPropertyItem("ScrollButtonsPosition", "ScrollButtonsPosition"));

                items.Add(new DesignerActionPropertyItem("ReorderTabsOnSelect", "ReorderTabsOnSelect"));

                items.Add(new DesignerActionPropertyItem("PerTabScrolling", "PerTabScrolling"));

                return items;
            }
        }

        /// <summary>
        /// Adds a RadMultiPage to the page and associates it with the tab strip.
        /// </summary>
        public void AddMultiPage()
        {
            RadMultiPage multiPage = new RadMultiPage();
            // The new control is inserted after the tab strip in the document.
            RootDesigner.AddControlToDocument(multiPage, TabStrip, System.Web.UI.Design.ControlLocation.After);
            // The ID is read only after insertion, as none is set here. Assigning through the
            // property routes the change through the descriptor.
            this.MultiPageID = multiPage.ID;
        }

        #region TabStrip Properties
        /// <summary>
        /// Gets or sets the ID of the Multipage control.
        /// </summary>
        [TypeConverter(typeof(MultiPageIDTypeConverter))]
        public string MultiPageID
        {
            get { return TabStrip.MultiPageID; }
            // Uses the descriptor so the designer host records the change, instead of assigning
            // the control's property directly.
            set { TypeDescriptor.GetProperties(TabStrip)["MultiPageID"].SetValue(TabStrip, value); }
        }

        private RadTabStrip TabStrip
        {
            // Casts on every access; each property getter and setter depends on it.
            get { return (RadTabStrip)Component; }
        }

        public TabStripAlign Align
        {
            get { return TabStrip.Align; }
            // The same descriptor pattern is used for every setter below; each name string must
            // match the tab strip's property name.
            set { TypeDescriptor.GetProperties(TabStrip)["Align"].SetValue(TabStrip, value); }
        }

        public TabStripOrientation Orientation
        {
            get { return TabStrip.Orientation; }
            set { TypeDescriptor.GetProperties(TabStrip)["Orientation"].SetValue(TabStrip, value); }
        }

        public TabStripScrollButtonsPosition ScrollButtonsPosition
        {
            get { return TabStrip.ScrollButtonsPosition; }
            set { TypeDescriptor.GetProperties(TabStrip)["ScrollButtonsPosition"].SetValue(TabStrip, value); }
        }

        public bool ReorderTabsOnSelect
        {
            get { return TabStrip.ReorderTabsOnSelect; }
            set { TypeDescriptor.GetProperties(TabStrip)["ReorderTabsOnSelect"].SetValue(TabStrip, value); }
        }

        public bool PerTabScrolling
        {
            get { return TabStrip.PerTabScrolling; }
            set { TypeDescriptor.GetProperties(TabStrip)["PerTabScrolling"].SetValue(TabStrip, value); }
        }

        #endregion
    }
}
