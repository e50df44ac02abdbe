using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base designer of the controls that hold a list of items (list box, combo box). The
    /// list box designer names the container and its items, says which items offer
    /// templates and gives the action list that this designer adds to the smart tag; it shadows
    /// control properties with its own through <see cref="CreateProperty"/>.
    /// </summary>
    public abstract class ControlItemContainerDesigner : ControlDesigner
    {
        /// <summary>The container's title, e.g. "RadListBox".</summary>
        protected internal abstract string ControlItemContainerTitle { get; }

        /// <summary>An item's title, e.g. "RadListBoxItem".</summary>
        protected internal abstract string ControlItemTitle { get; }

        /// <summary>The container's short name, e.g. "ListBox".</summary>
        protected internal abstract string ShortControlItemContainerName { get; }

        /// <summary>The action list shown on the smart tag after the base lists.</summary>
        protected abstract ControlItemContainerActionList ActionList { get; }

        /// <summary>Whether the given item offers template editing.</summary>
        protected virtual bool ItemSupportsTemplate(ControlItem item)
        {
            return true;
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange(base.ActionLists);
                actionLists.Add(ActionList);
                return actionLists;
            }
        }

        /// <summary>The root designer of the page the control is on.</summary>
        internal WebFormsRootDesigner PageRootDesigner
        {
            get { return RootDesigner; }
        }

        /// <summary>
        /// Replaces the control's property of that name with this designer's property of the same
        /// name, carrying the given attributes. A name the dictionary lacks is skipped.
        /// </summary>
        protected void CreateProperty(string propertyName, IDictionary properties, Attribute[] attributes)
        {
            PropertyDescriptor descriptor = (PropertyDescriptor)properties[propertyName];

            if (descriptor != null)
            {
                properties[propertyName] = TypeDescriptor.CreateProperty(GetType(), descriptor, attributes);
            }
        }

        /// <summary>
        /// Opens the editor of the control's Items property and stores the edited items in a
        /// designer transaction, so the host sees the change.
        /// </summary>
        public virtual void EditItems()
        {
            PropertyDescriptor itemsProperty = TypeDescriptor.GetProperties(Component)["Items"];
            UITypeEditor editor = itemsProperty == null ? null : (UITypeEditor)itemsProperty.GetEditor(typeof(UITypeEditor));

            if (editor == null)
                return;

            ItemsEditorContext context = new ItemsEditorContext(this, itemsProperty);
            object items = itemsProperty.GetValue(Component);

            using (DesignerTransaction transaction = context.CreateTransaction("Edit " + ControlItemTitle + " items"))
            {
                if (!context.OnComponentChanging())
                    return;

                object edited = editor.EditValue(context, context, items);

                if (!itemsProperty.IsReadOnly && edited != items)
                    itemsProperty.SetValue(Component, edited);

                context.OnComponentChanged();
                if (transaction != null)
                    transaction.Commit();
            }
        }

        /// <summary>The context an item editor runs in: the control, its Items property and the site's services.</summary>
        private sealed class ItemsEditorContext : ITypeDescriptorContext
        {
            private readonly ControlItemContainerDesigner designer;
            private readonly PropertyDescriptor property;

            public ItemsEditorContext(ControlItemContainerDesigner designer, PropertyDescriptor property)
            {
                this.designer = designer;
                this.property = property;
            }

            public IContainer Container
            {
                get { return designer.Component.Site == null ? null : designer.Component.Site.Container; }
            }

            public object Instance
            {
                get { return designer.Component; }
            }

            public PropertyDescriptor PropertyDescriptor
            {
                get { return property; }
            }

            public DesignerTransaction CreateTransaction(string description)
            {
                IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
                return host == null ? null : host.CreateTransaction(description);
            }

            public bool OnComponentChanging()
            {
                IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
                if (changeService != null)
                {
                    try
                    {
                        changeService.OnComponentChanging(designer.Component, property);
                    }
                    catch (CheckoutException ex)
                    {
                        if (ex == CheckoutException.Canceled)
                            return false;
                        throw;
                    }
                }
                return true;
            }

            public void OnComponentChanged()
            {
                IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
                if (changeService != null)
                    changeService.OnComponentChanged(designer.Component, property, null, null);
            }

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(ITypeDescriptorContext))
                    return this;
                ISite site = designer.Component.Site;
                return site == null ? null : site.GetService(serviceType);
            }
        }
    }
}
