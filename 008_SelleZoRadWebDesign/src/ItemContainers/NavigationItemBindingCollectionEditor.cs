using System;
using System.ComponentModel.Design;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Editor of a navigation control's DataBindings collection: adds, removes and edits bindings
    /// of the given binding type (e.g. RadTreeNodeBinding).
    /// </summary>
    public class NavigationItemBindingCollectionEditor : CollectionEditor
    {
        private readonly IControlDesignerView view;
        private readonly Type bindingType;

        public NavigationItemBindingCollectionEditor(IControlDesignerView view, Type bindingType)
            : base(bindingType)
        {
            this.view = view;
            this.bindingType = bindingType;
        }

        protected override Type CreateCollectionItemType()
        {
            return bindingType;
        }

        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { bindingType };
        }
    }
}
