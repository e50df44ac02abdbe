/*
 * Smart-tag action list for the dock control in the designer. GetSortedActionItems puts four
 * property editors ahead of the items the base list supplies, and AddControlSpecificResourceLinks
 * adds four learning links. Each link and property item names a member of this class by string,
 * which the designer resolves when the item is used. The properties read the current values from
 * the dock control and pass new values to the inherited SetPropertyValue.
 */
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;
namespace SelleZo.Rad.Web.Design
{
    internal class RadDockDesignerActionList : RadWebControlDesignerActionList
    {
        /// <summary>
        /// Kept so the Dock property can reach the component being designed.
        /// </summary>
        private RadDockDesigner _designer;

        public RadDockDesignerActionList(RadDockDesigner designer, System.ComponentModel.IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        protected override string ProductName
        {
            get { return "Dock"; }
        }

        /// <summary>
        /// The strings given to DesignerActionMethodItem must match the private method names below
        /// exactly, since the designer looks the methods up by name; renaming one without the other
        /// breaks that link.
        /// </summary>
        protected override void AddControlSpecificResourceLinks(DesignerActionItemCollection actionItemsCollection)
        {
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenCreatingRadDockDynamically", "Creating RadDock Dynamically", "Learning", "Open online documentation"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenPlacingRadDockInUpdatePanel", "Placing Dock in Update Panel", "Learning", "Open online documentation"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenLoadDockLayout", "LoadDockLayout", "Learning", "Open online documentation"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenDynamicallyCreatedDock", "Dynamically Created Docks", "Learning", "Open online documentation"));
        }

        /// <summary>
        /// Each Open method hands a fixed online documentation or demo address and a caption to the
        /// inherited OpenResource.
        /// </summary>
        private void OpenCreatingRadDockDynamically()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/dock/how-to/creating-raddock-dynamically", "Open Resource");
        }

        private void OpenPlacingRadDockInUpdatePanel()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/dock/troubleshooting/placing-raddock-in-updatepanel", "Open Resource");
        }

        private void OpenLoadDockLayout()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/dock/server-side-programming/events/loaddocklayout", "Open Resource");
        }

        private void OpenDynamicallyCreatedDock()
        {
            OpenResource("http://demos.telerik.com/aspnet-ajax/dock/examples/dynamicdocks/defaultcs.aspx", "Open Resource");
        }

        /// <summary>
        /// The four property items come first and the base items are appended by CopyActionItemsTo,
        /// so the dock settings appear at the top of the smart tag.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection newCollection = new DesignerActionItemCollection();

            // The first argument must equal a public property name on this class, for example
            // "DockMode" resolves to the DockMode property below.
            newCollection.Add(new DesignerActionPropertyItem("DockMode", "DockMode: ", "General", "Sets the dock mode."));
            newCollection.Add(new DesignerActionPropertyItem("DockHandle", "DockHandle: ", "General", "Sets the handle."));
            newCollection.Add(new DesignerActionPropertyItem("Resizable", "Resizable", "General", "Sets the resizable state."));
            newCollection.Add(new DesignerActionPropertyItem("Collapsed", "Collapsed", "General", "Sets the collapsed state."));

            CopyActionItemsTo(base.GetSortedActionItems(), newCollection);
            return newCollection;
        }

        /// <summary>
        /// Direct cast of the designed component; it throws if the designer was attached to
        /// anything other than a RadDock.
        /// </summary>
        private RadDock Dock
        {
            get { return (RadDock)_designer.Component; }
        }

        /// <summary>
        /// The getter reads the control directly; the setter does not assign the control but passes
        /// the property name and value to SetPropertyValue.
        /// </summary>
        public DockMode DockMode
        {
            get { return Dock.DockMode; }
            set { SetPropertyValue("DockMode", value); }
        }

        public DockHandle DockHandle
        {
            get { return Dock.DockHandle; }
            set { SetPropertyValue("DockHandle", value); }
        }

        public bool Resizable
        {
            get { return Dock.Resizable; }
            set { SetPropertyValue("Resizable", value); }
        }

        public bool Collapsed
        {
            get { return Dock.Collapsed; }
            set { SetPropertyValue("Collapsed", value); }
        }
    }
}
