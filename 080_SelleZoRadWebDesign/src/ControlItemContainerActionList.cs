using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Smart-tag actions of an item container: "Edit Items" (which the form designer's adapters
    /// turn into a client-side call) and the data text and value fields. In use,
    /// the list box action list adds its items to <see cref="ActionItems"/>, puts its data fields
    /// before <see cref="DataBindingActionItems"/>, adds controls through <see cref="RootDesigner"/>
    /// and sets properties with <see cref="SetPropertyValue"/>.
    /// </summary>
    public class ControlItemContainerActionList : DesignerActionList
    {
        private readonly ControlItemContainerDesigner designer;

        public ControlItemContainerActionList(ControlItemContainerDesigner designer, IComponent component)
            : base(component)
        {
            this.designer = designer;
        }

        protected ControlItemContainerDesigner Designer
        {
            get { return designer; }
        }

        /// <summary>The root designer of the page the control is on.</summary>
        protected WebFormsRootDesigner RootDesigner
        {
            get { return designer.PageRootDesigner; }
        }

        /// <summary>The container's own actions: "Edit Items".</summary>
        protected virtual DesignerActionItemCollection ActionItems
        {
            get
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection();
                items.Add(new DesignerActionMethodItem(this, "EditItems", "Edit Items", true));
                return items;
            }
        }

        /// <summary>The data binding actions: the data text and value fields.</summary>
        protected virtual DesignerActionItemCollection DataBindingActionItems
        {
            get
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection();
                items.Add(new DesignerActionPropertyItem("DataTextField", "DataTextField"));
                items.Add(new DesignerActionPropertyItem("DataValueField", "DataValueField"));
                return items;
            }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = ActionItems;
            foreach (DesignerActionItem item in DataBindingActionItems)
            {
                items.Add(item);
            }
            return items;
        }

        public void EditItems()
        {
            designer.EditItems();
        }

        public string DataTextField
        {
            get { return (string)GetPropertyValue("DataTextField"); }
            set { SetPropertyValue("DataTextField", value); }
        }

        public string DataValueField
        {
            get { return (string)GetPropertyValue("DataValueField"); }
            set { SetPropertyValue("DataValueField", value); }
        }

        private object GetPropertyValue(string propertyName)
        {
            return TypeDescriptor.GetProperties(Component)[propertyName].GetValue(Component);
        }

        /// <summary>
        /// Sets the control's property through its property descriptor, so the designer host sees
        /// the change.
        /// </summary>
        protected void SetPropertyValue(string propertyName, object value)
        {
            TypeDescriptor.GetProperties(Component)[propertyName].SetValue(Component, value);
        }
    }
}
