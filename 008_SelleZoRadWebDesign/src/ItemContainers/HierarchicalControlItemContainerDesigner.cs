using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Designer of the containers whose items nest (menu, panel bar, tree view, tab strip, site
    /// map): besides the items it edits the data bindings of the item kind
    /// <typeparamref name="T"/> in the derived designer's <see cref="BindingCollectionEditor"/>.
    /// </summary>
    public abstract class HierarchicalControlItemContainerDesigner<T> : ControlItemContainerDesigner
    {
        /// <summary>The editor of the control's DataBindings collection.</summary>
        protected abstract NavigationItemBindingCollectionEditor BindingCollectionEditor { get; }

        /// <summary>Edits the control's DataBindings in a designer transaction.</summary>
        public virtual void EditBindings()
        {
            PropertyDescriptor bindingsProperty = TypeDescriptor.GetProperties(Component)["DataBindings"];
            if (bindingsProperty == null)
            {
                return;
            }
            ItemsEditorContext context = new ItemsEditorContext(this, bindingsProperty);
            using (DesignerTransaction transaction = context.CreateTransaction("Edit " + ControlItemTitle + " data bindings"))
            {
                if (!context.OnComponentChanging())
                    return;
                object bindings = bindingsProperty.GetValue(Component);
                object edited = BindingCollectionEditor.EditValue(context, context, bindings);
                if (!bindingsProperty.IsReadOnly && edited != bindings)
                    bindingsProperty.SetValue(Component, edited);
                context.OnComponentChanged();
                if (transaction != null)
                    transaction.Commit();
            }
        }
    }
}
