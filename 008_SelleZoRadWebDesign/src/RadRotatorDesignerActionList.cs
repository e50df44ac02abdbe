/*
 * Supplies the rotator's smart-tag entries: four general property editors listed ahead of the
 * inherited items, plus four learning links that each open a documentation or demo page. Each
 * entry names a member of this class as a string, and the designer resolves that name by
 * reflection when the panel shows or the user clicks. Property reads go straight to the rotator,
 * while writes go through SetPropertyValue in the base class.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadRotatorDesignerActionList : RadWebControlDesignerActionList
    {
        private RadRotatorDesigner _designer;

        public RadRotatorDesignerActionList(RadRotatorDesigner designer, IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        #region Overrides

        protected override string ProductName
        {
            get
            {
                return "Rotator";
            }
        }

        protected override void AddControlSpecificResourceLinks(DesignerActionItemCollection actionItemsCollection)
        {
            // The second argument must equal a method name in this class, the third and fourth are
            // the label and category, and the last is the tooltip text.
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenMobileSupport", "Mobile Support", "Learning", "Open resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenRotatorTypes", "Rotator Types", "Learning", "Open resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenClientSideAPI", "Client-side API", "Learning", "Open online resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenClientSideItemsManagement", "Client-side Items Management", "Learning", "Open online resource"));
        }

        #endregion

        #region Verb callbacks

        /// <summary>
        /// These callbacks are reached only through the name strings above, so renaming one without
        /// its string breaks that link.
        /// </summary>
        private void OpenMobileSupport()
        {
            this.OpenResource("http://docs.vendor.example/devtools/aspnet-ajax/controls/rotator/mobile-support/overview", "Open Resource");
        }

        private void OpenRotatorTypes()
        {
            this.OpenResource("http://demos.vendor.example/aspnet-ajax/rotator/examples/rotatortypes/defaultcs.aspx", "Open Resource");
        }

        private void OpenClientSideAPI()
        {
            this.OpenResource("http://demos.vendor.example/aspnet-ajax/rotator/examples/clientapicontrol/defaultcs.aspx", "Open Resource");
        }

        private void OpenClientSideItemsManagement()
        {
            this.OpenResource("http://demos.vendor.example/aspnet-ajax/rotator/examples/clientapiitemsmanagement/defaultcs.aspx", "Open Resource");
        }

        #endregion

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection newColl = new DesignerActionItemCollection();

            // Each first argument must match a public property below; the label, category and
            // description follow, and all four go in General.
            newColl.Add(new DesignerActionPropertyItem("RotatorType", "RotatorType: ", "General", "Sets the rotator type."));
            newColl.Add(new DesignerActionPropertyItem("ScrollDirection", "ScrollDirection: ", "General", "Sets the scroll direction."));
            newColl.Add(new DesignerActionPropertyItem("ScrollDuration", "ScrollDuration: ", "General", "Sets the scroll duration."));
            newColl.Add(new DesignerActionPropertyItem("InitialItemIndex", "InitialItemIndex: ", "General", "Sets the initial item index."));

            // Appending the inherited items last keeps the rotator settings at the top of the
            // panel.
            this.CopyActionItemsTo(base.GetSortedActionItems(), newColl);

            return newColl;
        }

        private RadRotator Rotator
        {
            get
            {
                // Cast on each read, with no cached field, so it follows whatever component the
                // designer currently holds.
                return (RadRotator)_designer.Component;
            }
        }

        public RotatorType RotatorType
        {
            get
            {
                return Rotator.RotatorType;
            }
            set
            {
                // Unlike the getter, which reads the control directly, this writes through the
                // base helper by property name; the string must match the rotator's own property.
                SetPropertyValue("RotatorType", value);
            }
        }

        public RotatorScrollDirection ScrollDirection
        {
            get
            {
                return Rotator.ScrollDirection;
            }
            set
            {
                SetPropertyValue("ScrollDirection", value);
            }
        }

        public int ScrollDuration
        {
            get
            {
                return Rotator.ScrollDuration;
            }
            set
            {
                SetPropertyValue("ScrollDuration", value);
            }
        }

        public int InitialItemIndex
        {
            get
            {
                return Rotator.InitialItemIndex;
            }
            set
            {
                SetPropertyValue("InitialItemIndex", value);
            }
        }
    }
}
