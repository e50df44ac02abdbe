/*
 * Smart-tag action list for the form decorator. GetSortedActionItems places editors for
 * DecorationZoneID and DecoratedControls ahead of the base items, and
 * AddControlSpecificResourceLinks adds three learning links. The items refer to members of this
 * class by name strings, which the designer resolves when they are used. The properties read the
 * current values from the decorator and pass new values to the inherited SetPropertyValue.
 */
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;
namespace SelleZo.Rad.Web.Design
{
    internal class RadFormDecoratorDesignerActionList : RadWebControlDesignerActionList
    {
        private RadFormDecoratorDesigner _designer;

        public RadFormDecoratorDesignerActionList(RadFormDecoratorDesigner designer, System.ComponentModel.IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        /// <summary>
        /// The second argument of each item must match a private method below, since the designer
        /// invokes it by that name.
        /// </summary>
        protected override void AddControlSpecificResourceLinks(DesignerActionItemCollection actionItemsCollection)
        {
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenIntegrationWithRadControls", "Integration with RadControls", "Learning", "Open online documentation"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenIntegrationWithStandardControls", "Integration with standard controls", "Learning", "Open online documentation"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenServerSideProgramming", "Server-side programming", "Learning", "Open online documentation"));
        }

        /// <summary>
        /// Each Open method hands a fixed online documentation address and a caption to the
        /// inherited OpenResource.
        /// </summary>
        private void OpenIntegrationWithRadControls()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/formdecorator/integration-with-radcontrols", "Open Resource");
        }

        private void OpenIntegrationWithStandardControls()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/formdecorator/integration-with-standard-controls", "Open Resource");
        }

        private void OpenServerSideProgramming()
        {
            OpenResource("http://docs.telerik.com/devtools/aspnet-ajax/controls/formdecorator/server-side-programming/overview", "Open Resource");
        }

        /// <summary>
        /// The two property items come first and the base items are appended after them.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection newCollection = new DesignerActionItemCollection();

            // The first argument must equal a public property name on this class, so renaming
            // DecorationZoneID or DecoratedControls requires changing these strings too.
            newCollection.Add(new DesignerActionPropertyItem("DecorationZoneID", "DecorationZoneID: ", "General", "Sets the decoration zone ID."));
            newCollection.Add(new DesignerActionPropertyItem("DecoratedControls", "DecoratedControls: ", "General", "Sets the decorated controls."));

            CopyActionItemsTo(base.GetSortedActionItems(), newCollection);
            return newCollection;
        }

        protected override string ProductName
        {
            get { return "FormDecorator"; }
        }

        /// <summary>
        /// Direct cast of the designed component; it throws if the component is not a
        /// RadFormDecorator.
        /// </summary>
        private RadFormDecorator FormDecorator
        {
            get { return (RadFormDecorator)_designer.Component; }
        }

        /// <summary>
        /// The getter reads the decorator; the setter passes the name and value to SetPropertyValue
        /// instead of assigning the control.
        /// </summary>
        public string DecorationZoneID
        {
            get { return FormDecorator.DecorationZoneID; }
            set { SetPropertyValue("DecorationZoneID", value); }
        }

        /// <summary>
        /// Same read and write pattern as DecorationZoneID, for the decorated controls setting.
        /// </summary>
        public FormDecoratorDecoratedControls DecoratedControls
        {
            get { return FormDecorator.DecoratedControls; }
            set { SetPropertyValue("DecoratedControls", value); }
        }
    }
}
