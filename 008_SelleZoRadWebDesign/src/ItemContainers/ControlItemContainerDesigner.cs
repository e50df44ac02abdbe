using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI.Design;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base designer of the controls that hold items (list box, drop-down list, tool bar, menu, tree
    /// view, tab strip, ...). Its derived designers name the container and its items, give the
    /// smart-tag action list and the items' editor form (<see cref="CreateEditorForm"/>), and say
    /// which items offer templates. The template groups are the common item template (the property
    /// <see cref="ItemTemplatePropertyName"/> of <see cref="ItemTemplateContainer"/>) and each
    /// item's own template. The class of 080 (the other build of this namespace) with the members
    /// this part's designers use.
    /// </summary>
    public abstract class ControlItemContainerDesigner : ControlDesigner
    {
        /// <summary>The container's title, e.g. "RadListBox".</summary>
        internal abstract string ControlItemContainerTitle { get; }

        /// <summary>An item's title, e.g. "RadListBoxItem".</summary>
        internal abstract string ControlItemTitle { get; }

        /// <summary>The container's short name, e.g. "ListBox".</summary>
        internal abstract string ShortControlItemContainerName { get; }

        /// <summary>The name an item goes by in the container's properties, e.g. "Item" or "Node".</summary>
        internal virtual string ItemPropertyName
        {
            get { return "Item"; }
        }

        /// <summary>The property of the common item template; null when the container has none.</summary>
        protected virtual string ItemTemplatePropertyName
        {
            get { return null; }
        }

        /// <summary>The object that holds the common item template property.</summary>
        protected virtual object ItemTemplateContainer
        {
            get { return Component; }
        }

        /// <summary>The action list shown on the smart tag after the base lists.</summary>
        protected abstract ControlItemContainerActionList ActionList { get; }

        /// <summary>The form that edits the items; null where the Items property's own editor is used.</summary>
        protected virtual ControlItemContainerEditor CreateEditorForm()
        {
            return null;
        }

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

        /// <summary>The design surface's services for the control (those of its site).</summary>
        protected internal IServiceProvider DesignerView
        {
            get { return Component.Site; }
        }

        /// <summary>The container's items (its Items, Nodes or Tabs property after <see cref="ItemPropertyName"/>), or null.</summary>
        protected IEnumerable Items
        {
            get
            {
                PropertyDescriptor itemsProperty = TypeDescriptor.GetProperties(Component)[ItemPropertyName + "s"];
                return itemsProperty == null ? null : itemsProperty.GetValue(Component) as IEnumerable;
            }
        }

        /// <summary>Whether the container has items.</summary>
        protected virtual bool ControlHasChildren()
        {
            IEnumerable items = Items;
            if (items == null)
            {
                return false;
            }
            return items.GetEnumerator().MoveNext();
        }

        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                TemplateGroupCollection groups = new TemplateGroupCollection();
                groups.AddRange(base.TemplateGroups);
                AddCommonItemTemplateGroup(groups);
                AddItemTemplatesGroup(groups);
                return groups;
            }
        }

        /// <summary>Adds the group of the common item template, when the container has one.</summary>
        protected virtual void AddCommonItemTemplateGroup(TemplateGroupCollection templateGroups)
        {
            string propertyName = ItemTemplatePropertyName;
            if (string.IsNullOrEmpty(propertyName) || ItemTemplateContainer == null
                || TypeDescriptor.GetProperties(ItemTemplateContainer)[propertyName] == null)
            {
                return;
            }
            TemplateGroup group = new TemplateGroup("Common " + ControlItemTitle + " Template");
            group.AddTemplateDefinition(new TemplateDefinition(this, propertyName, ItemTemplateContainer, propertyName));
            templateGroups.Add(group);
        }

        /// <summary>Adds a group of each item's own template, for the items that offer one.</summary>
        protected virtual void AddItemTemplatesGroup(TemplateGroupCollection templateGroups)
        {
            IEnumerable items = Items;
            if (items == null)
            {
                return;
            }
            int index = 0;
            foreach (object entry in items)
            {
                ControlItem item = entry as ControlItem;
                if (item != null && ItemSupportsTemplate(item)
                    && TypeDescriptor.GetProperties(item)["ItemTemplate"] != null)
                {
                    string name = string.IsNullOrEmpty(item.Text) ? ControlItemTitle + " " + index : item.Text;
                    TemplateGroup group = new TemplateGroup(name);
                    group.AddTemplateDefinition(new TemplateDefinition(this, "ItemTemplate", item, "ItemTemplate"));
                    templateGroups.Add(group);
                }
                index++;
            }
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
        /// Edits the items in a designer transaction, so the host sees the change: in the
        /// designer's editor form where it has one, else in the editor of the Items property.
        /// </summary>
        public virtual void EditItems()
        {
            PropertyDescriptor itemsProperty = TypeDescriptor.GetProperties(Component)[ItemPropertyName + "s"];
            ItemsEditorContext context = new ItemsEditorContext(this, itemsProperty);

            using (DesignerTransaction transaction = context.CreateTransaction("Edit " + ControlItemTitle + " items"))
            {
                if (!context.OnComponentChanging())
                    return;

                ControlItemContainerEditor form = CreateEditorForm();
                if (form != null)
                {
                    if (form.ShowDialog() != DialogResult.OK)
                    {
                        if (transaction != null)
                            transaction.Cancel();
                        return;
                    }
                }
                else
                {
                    UITypeEditor editor = itemsProperty == null ? null : (UITypeEditor)itemsProperty.GetEditor(typeof(UITypeEditor));
                    if (editor == null)
                        return;
                    object items = itemsProperty.GetValue(Component);
                    object edited = editor.EditValue(context, context, items);
                    if (!itemsProperty.IsReadOnly && edited != items)
                        itemsProperty.SetValue(Component, edited);
                }

                context.OnComponentChanged();
                UpdateDesignTimeHtml();
                if (transaction != null)
                    transaction.Commit();
            }
        }

        /// <summary>The context an item editor runs in: the control, its Items property and the site's services.</summary>
        internal sealed class ItemsEditorContext : ITypeDescriptorContext
        {
            private readonly ControlDesigner designer;
            private readonly PropertyDescriptor property;

            public ItemsEditorContext(ControlDesigner designer, PropertyDescriptor property)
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
