using System;
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Editor of a navigation control's DataBindings collection: adds, removes and edits bindings
    /// of the given binding type (e.g. RadTreeNodeBinding). Its dialog is shown through the given
    /// design surface services where the caller gives no service provider.
    /// </summary>
    public class NavigationItemBindingCollectionEditor : CollectionEditor
    {
        private readonly IServiceProvider view;
        private readonly Type bindingType;

        public NavigationItemBindingCollectionEditor(IServiceProvider view, Type bindingType)
            : base(bindingType)
        {
            this.view = view;
            this.bindingType = bindingType;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return base.EditValue(context, provider ?? view, value);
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
