using System.ComponentModel;
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Smart-tag actions of a container whose items nest: the item container's actions and "Edit
    /// Data Bindings" for the item kind <typeparamref name="T"/>.
    /// </summary>
    public class HierarchicalControlItemContainerActionList<T> : ControlItemContainerActionList
    {
        private readonly HierarchicalControlItemContainerDesigner<T> hierarchicalDesigner;

        public HierarchicalControlItemContainerActionList(HierarchicalControlItemContainerDesigner<T> designer, IComponent component)
            : base(designer, component)
        {
            hierarchicalDesigner = designer;
        }

        protected override DesignerActionItemCollection ActionItems
        {
            get
            {
                DesignerActionItemCollection items = base.ActionItems;
                items.Add(new DesignerActionMethodItem(this, "EditBindings", "Edit Data Bindings", true));
                return items;
            }
        }

        public void EditBindings()
        {
            hierarchicalDesigner.EditBindings();
        }
    }
}
