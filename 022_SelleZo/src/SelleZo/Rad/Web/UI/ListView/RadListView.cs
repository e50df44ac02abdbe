/*
 * Implements a templated list control whose items are child controls built from the bound records,
 * along with the item, event-argument and command types it uses. Binding runs through
 * PerformSelect, which raises NeedDataSource, and then PerformDataBinding, which rebuilds the
 * items through CreateItems and stores the record count in view state. On a later request,
 * CreateChildControls rebuilds the same number of unbound items so that posted commands find their
 * buttons. A button's command bubbles to its item, which wraps it, and then to the list view,
 * which raises ItemCommand and, unless the command was canceled, runs the built-in handling that
 * changes state and binds again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    public delegate void RadListViewItemEventHandler(object sender, RadListViewItemEventArgs e);

    public delegate void RadListViewCommandEventHandler(object sender, RadListViewCommandEventArgs e);

    /// <summary>An item of a list view: the container its template is instantiated in.</summary>
    public class RadListViewItem : Control, INamingContainer
    {
        public RadListViewItem(RadListView ownerListView)
        {
            OwnerListView = ownerListView;
        }

        public RadListView OwnerListView { get; private set; }

        /// <summary>What the item shows: a record, an alternating record, a record being edited, the insert form.</summary>
        public RadListViewItemType ItemType { get; internal set; }

        /// <summary>
        /// Insert items count as being in edit mode too, so any check of this property treats the
        /// insert form like an edited record.
        /// </summary>
        public bool IsInEditMode
        {
            get { return ItemType == RadListViewItemType.EditItem || ItemType == RadListViewItemType.InsertItem; }
        }

        /// <summary>
        /// Wraps any CommandEventArgs from a child control with this item and bubbles the wrapper
        /// on. Returning true stops the original arguments, so the list view only ever receives the
        /// wrapped form.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs commandArgs = args as CommandEventArgs;
            if (commandArgs != null)
            {
                RaiseBubbleEvent(this, new RadListViewCommandEventArgs(this, source, commandArgs));
                return true;
            }
            return false;
        }
    }

    /// <summary>An item bound to one record of the data source.</summary>
    public class RadListViewDataItem : RadListViewEditableItem, IDataItemContainer
    {
        public RadListViewDataItem(RadListView ownerListView, int dataItemIndex)
            : base(ownerListView)
        {
            // Records are counted from 0 in enumeration order, and a rebuild on postback counts
            // the same way over placeholder nulls.
            DataItemIndex = dataItemIndex;
        }

        public object DataItem { get; set; }

        public int DataItemIndex { get; private set; }

        /// <summary>
        /// Returns the same value as DataItemIndex, so insert and empty items, which are not data
        /// items, never take a display index.
        /// </summary>
        public int DisplayIndex
        {
            get { return DataItemIndex; }
        }
    }

    public class RadListViewItemEventArgs : EventArgs
    {
        public RadListViewItemEventArgs(RadListViewItem item)
        {
            Item = item;
        }

        public RadListViewItem Item { get; private set; }
    }

    /// <summary>A command raised by a button inside an item.</summary>
    public class RadListViewCommandEventArgs : CommandEventArgs
    {
        /// <summary>
        /// The base constructor copies the command name and argument, and this instance also keeps
        /// the item that bubbled the command and the control that raised it.
        /// </summary>
        public RadListViewCommandEventArgs(RadListViewItem item, object commandSource, CommandEventArgs originalArgs)
            : base(originalArgs)
        {
            ListViewItem = item;
            CommandSource = commandSource;
        }

        public RadListViewItem ListViewItem { get; private set; }

        public object CommandSource { get; private set; }

        /// <summary>
        /// An ItemCommand handler sets this to skip the built-in command handling in OnItemCommand.
        /// </summary>
        public bool Canceled { get; set; }
    }

    /// <summary>
    /// Lists the records of its data source, each rendered through ItemTemplate inside a plain
    /// div; the items are rebuilt on postback from the count kept in view state, so the commands
    /// of their buttons reach ItemCommand.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public partial class RadListView : RadDataBoundControl, INamingContainer
    {
        /// <summary>
        /// Keys into the control's Events list. Being static, one object per event serves as the
        /// same key for every instance.
        /// </summary>
        private static readonly object ItemDataBoundEvent = new object();
        private static readonly object ItemCommandEvent = new object();
        private static readonly object ItemCreatedEvent = new object();
        private static readonly object NeedDataSourceEvent = new object();
        /// <summary>
        /// Holds every item built by the last CreateItems call, in the order they were added,
        /// including insert items but never the empty-data item. Items filters this list down to
        /// data items.
        /// </summary>
        private readonly List<RadListViewItem> createdItems = new List<RadListViewItem>();
        /// <summary>
        /// A cached reference to the list stored in view state, so changes made through EditIndexes
        /// change the stored state directly.
        /// </summary>
        private List<int> editIndexes;
        private RadListViewClientSettings clientSettings;

        /// <summary>The templates of the list view's client binding.</summary>
        public RadListViewClientSettings ClientSettings
        {
            // Created on first use over this control's own view state, so the client settings are
            // saved and restored with the control.
            get { return clientSettings ?? (clientSettings = new RadListViewClientSettings(ViewState)); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadListViewDataItem))]
        public virtual ITemplate ItemTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual ITemplate EmptyDataTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadListViewDataItem))]
        public virtual ITemplate AlternatingItemTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadListViewDataItem))]
        public virtual ITemplate EditItemTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadListViewInsertItem))]
        public virtual ITemplate InsertItemTemplate { get; set; }

        /// <summary>The frame around the items; they take the place of the control named by ItemPlaceholderID.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadListView))]
        public virtual ITemplate LayoutTemplate { get; set; }

        [DefaultValue("itemPlaceholder")]
        public virtual string ItemPlaceholderID
        {
            // A null entry falls back to the default, so assigning null restores itemPlaceholder.
            get { return (string)ViewState["ItemPlaceholderID"] ?? "itemPlaceholder"; }
            set { ViewState["ItemPlaceholderID"] = value; }
        }

        /// <summary>The indexes of the records shown in their edit template; kept across postbacks.</summary>
        [Browsable(false)]
        public IList<int> EditIndexes
        {
            get
            {
                // On first access the list is taken from view state, or created, and then stored
                // back, so later Add and Remove calls persist without another assignment.
                if (editIndexes == null)
                {
                    editIndexes = (List<int>)ViewState["_!EditIndexes"] ?? new List<int>();
                    ViewState["_!EditIndexes"] = editIndexes;
                }
                return editIndexes;
            }
        }

        /// <summary>Where the insert form shows; None hides it.</summary>
        [DefaultValue(RadListViewInsertItemPosition.None)]
        public virtual RadListViewInsertItemPosition InsertItemPosition
        {
            // An unset entry yields None, so the insert form is hidden until a position is
            // assigned.
            get { return ViewState["InsertItemPosition"] == null ? RadListViewInsertItemPosition.None : (RadListViewInsertItemPosition)ViewState["InsertItemPosition"]; }
            set { ViewState["InsertItemPosition"] = value; }
        }

        [Browsable(false)]
        public bool IsItemInserted
        {
            // This is true as soon as a position is set, even before the next binding has built
            // the insert item.
            get { return InsertItemPosition != RadListViewInsertItemPosition.None; }
        }

        /// <summary>Opens the insert form (first, unless another position is set) and binds again.</summary>
        public void ShowInsertItem()
        {
            // A position chosen earlier, such as LastItem, is kept; FirstItem is used only when
            // none was set.
            if (InsertItemPosition == RadListViewInsertItemPosition.None)
            {
                InsertItemPosition = RadListViewInsertItemPosition.FirstItem;
            }
            Rebind();
        }

        /// <summary>Asks NeedDataSource for the records again and rebuilds the items.</summary>
        public void Rebind()
        {
            DataBind();
        }

        [Browsable(false)]
        public IList<RadListViewItem> Items
        {
            get
            {
                // Building the child controls first means that, on postback, the items already
                // exist, rebuilt from the stored count, before any binding takes place.
                EnsureChildControls();
                // A new list is returned on each call, so adding to or removing from it changes
                // nothing in the control.
                List<RadListViewItem> items = new List<RadListViewItem>();
                foreach (RadListViewItem item in createdItems)
                {
                    if (item is RadListViewDataItem)
                        items.Add(item);
                }
                return items;
            }
        }

        public event RadListViewItemEventHandler ItemDataBound
        {
            add { Events.AddHandler(ItemDataBoundEvent, value); }
            remove { Events.RemoveHandler(ItemDataBoundEvent, value); }
        }

        public event RadListViewItemEventHandler ItemCreated
        {
            add { Events.AddHandler(ItemCreatedEvent, value); }
            remove { Events.RemoveHandler(ItemCreatedEvent, value); }
        }

        public event EventHandler<RadListViewNeedDataSourceEventArgs> NeedDataSource
        {
            add { Events.AddHandler(NeedDataSourceEvent, value); }
            remove { Events.RemoveHandler(NeedDataSourceEvent, value); }
        }

        public event EventHandler<RadListViewCommandEventArgs> ItemCommand
        {
            add { Events.AddHandler(ItemCommandEvent, value); }
            remove { Events.RemoveHandler(ItemCommandEvent, value); }
        }

        /// <summary>
        /// Any access to Controls first builds the child items, so code that reaches Controls early
        /// still sees the rebuilt items.
        /// </summary>
        public override ControlCollection Controls
        {
            get
            {
                EnsureChildControls();
                return base.Controls;
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The skin classes are combined with the current CssClass and stored back into
            // CssClass before the base method writes the class attribute.
            CssClass = FormatCssClass("RadListView RadListView" + GetSkinSuffix(), CssClass);
            base.AddAttributesToRender(writer);
            var binding = ClientSettings.DataBinding;
            // Each client template is written as a data attribute only when it is set, so an
            // absent attribute means no such template.
            if (binding.LayoutTemplate != null)
            {
                writer.AddAttribute("data-layout-template", binding.LayoutTemplate);
            }
            if (binding.ItemTemplate != null)
            {
                writer.AddAttribute("data-item-template", binding.ItemTemplate);
            }
            if (binding.EmptyDataTemplate != null)
            {
                writer.AddAttribute("data-empty-data-template", binding.EmptyDataTemplate);
            }
        }

        protected override void CreateChildControls()
        {
            // Clearing first keeps the items from being doubled if child controls are created
            // again.
            Controls.Clear();
            object count = ViewState["_!ItemCount"];
            // No stored count means the control has never bound, so nothing is built. A count of 3
            // builds three items from an array of three nulls without data binding, so their
            // template controls exist to restore state and raise commands.
            if (count != null)
            {
                CreateItems(new object[(int)count], false);
            }
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            Controls.Clear();
            // Drops the view state kept for the old children, so the new items do not load state
            // that belonged to the items they replace.
            ClearChildViewState();
            // A null data source binds as an empty list, and the returned record count is what
            // CreateChildControls reads on the next request.
            ViewState["_!ItemCount"] = CreateItems(data ?? new object[0], true);
            // Marks the children as built, so EnsureChildControls does not run CreateChildControls
            // again and rebuild the items from the old count.
            ChildControlsCreated = true;
        }

        private int CreateItems(IEnumerable data, bool dataBinding)
        {
            createdItems.Clear();
            // base.Controls bypasses this control's Controls override and the EnsureChildControls
            // call inside it.
            ControlCollection container = base.Controls;
            // Without a layout template, the items are appended after any children already
            // present.
            int position = container.Count;
            if (LayoutTemplate != null)
            {
                LayoutTemplate.InstantiateIn(this);
                // The search goes depth-first through the whole layout, and the first control
                // whose ID matches is used.
                Control placeholder = FindPlaceholder(base.Controls, ItemPlaceholderID);
                if (placeholder != null)
                {
                    // The items go into the placeholder's own parent at the placeholder's index,
                    // and the placeholder is removed so it does not render.
                    container = placeholder.Parent.Controls;
                    position = container.IndexOf(placeholder);
                    container.Remove(placeholder);
                }
                else
                {
                    // Without a matching placeholder, the items follow every control the layout
                    // created.
                    position = container.Count;
                }
            }

            if (InsertItemPosition == RadListViewInsertItemPosition.FirstItem)
            {
                AddItem(container, ref position, new RadListViewInsertItem(this), RadListViewItemType.InsertItem, InsertItemTemplate, null, dataBinding);
            }
            int index = 0;
            foreach (object dataItem in data)
            {
                // An edited index takes precedence over alternation; otherwise odd indexes
                // alternate, so records 0, 1 and 2 become DataItem, AlternatingItem and DataItem.
                RadListViewItemType itemType = EditIndexes.Contains(index) ? RadListViewItemType.EditItem
                    : index % 2 == 1 ? RadListViewItemType.AlternatingItem : RadListViewItemType.DataItem;
                // A missing edit or alternating template falls back to ItemTemplate, while the
                // item keeps the ItemType chosen above.
                ITemplate template = itemType == RadListViewItemType.EditItem && EditItemTemplate != null ? EditItemTemplate
                    : itemType == RadListViewItemType.AlternatingItem && AlternatingItemTemplate != null ? AlternatingItemTemplate
                    : ItemTemplate;
                // position is passed by reference and advanced by AddItem, so the records appear
                // in data order, starting at the placeholder's index.
                AddItem(container, ref position, new RadListViewDataItem(this, index), itemType, template, dataItem, dataBinding);
                index++;
            }
            if (InsertItemPosition == RadListViewInsertItemPosition.LastItem)
            {
                AddItem(container, ref position, new RadListViewInsertItem(this), RadListViewItemType.InsertItem, InsertItemTemplate, null, dataBinding);
            }
            // The empty template shows only when no record was enumerated and no insert form is
            // set. The empty item is not added to createdItems and does not raise ItemCreated.
            if (index == 0 && !IsItemInserted && EmptyDataTemplate != null)
            {
                RadListViewItem empty = new RadListViewItem(this);
                empty.ItemType = RadListViewItemType.EmptyItem;
                EmptyDataTemplate.InstantiateIn(empty);
                container.AddAt(position, empty);
            }
            // Returns the number of records, not the number of items, so insert and empty items
            // never enter the stored count.
            return index;
        }

        private static Control FindPlaceholder(ControlCollection controls, string id)
        {
            foreach (Control control in controls)
            {
                if (control.ID == id)
                    return control;
                Control found = FindPlaceholder(control.Controls, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Builds one item from its template, raises ItemCreated and, while binding, ItemDataBound.</summary>
        private void AddItem(ControlCollection container, ref int position, RadListViewItem item, RadListViewItemType itemType, ITemplate template, object dataItem, bool dataBinding)
        {
            // The type is set before the template is instantiated and before ItemCreated fires, so
            // handlers always see the final type.
            item.ItemType = itemType;
            if (template != null)
            {
                template.InstantiateIn(item);
            }
            // Adding the item to the tree before ItemCreated and DataBind lets it catch up with
            // the page lifecycle and take its naming place before handlers run.
            container.AddAt(position++, item);
            createdItems.Add(item);
            OnItemCreated(new RadListViewItemEventArgs(item));
            // During a rebuild on postback dataBinding is false, so ItemDataBound does not fire
            // and DataItem stays null.
            if (dataBinding)
            {
                RadListViewDataItem boundItem = item as RadListViewDataItem;
                if (boundItem != null)
                {
                    // DataItem is set only for the item's DataBind call and its ItemDataBound
                    // handlers, and is then cleared, so the item does not keep the record
                    // afterwards.
                    boundItem.DataItem = dataItem;
                }
                item.DataBind();
                OnItemDataBound(new RadListViewItemEventArgs(item));
                if (boundItem != null)
                {
                    boundItem.DataItem = null;
                }
            }
        }

        /// <summary>A list view bound through NeedDataSource asks for its records before it binds.</summary>
        protected override void PerformSelect()
        {
            // With a DataSourceID, the data source control supplies the records, so NeedDataSource
            // is not raised.
            if (!IsBoundUsingDataSourceID)
            {
                EventHandler<RadListViewNeedDataSourceEventArgs> handler = (EventHandler<RadListViewNeedDataSourceEventArgs>)Events[NeedDataSourceEvent];
                if (handler != null)
                {
                    // The handler runs before base.PerformSelect, so a data source it assigns is
                    // the one the base selection uses.
                    handler(this, new RadListViewNeedDataSourceEventArgs());
                }
            }
            base.PerformSelect();
        }

        protected virtual void OnItemCreated(RadListViewItemEventArgs e)
        {
            RadListViewItemEventHandler handler = (RadListViewItemEventHandler)Events[ItemCreatedEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnItemDataBound(RadListViewItemEventArgs e)
        {
            RadListViewItemEventHandler handler = (RadListViewItemEventHandler)Events[ItemDataBoundEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnItemCommand(RadListViewCommandEventArgs e)
        {
            EventHandler<RadListViewCommandEventArgs> handler = (EventHandler<RadListViewCommandEventArgs>)Events[ItemCommandEvent];
            if (handler != null)
            {
                handler(this, e);
            }
            // Handlers run first and can cancel, and the built-in handling runs after them, so a
            // handler sees the edit and insert state as it was before the command.
            if (!e.Canceled)
            {
                PerformBuiltInCommand(e);
            }
        }

        /// <summary>
        /// The list view's own commands: Edit opens a record in its edit template, Update and Cancel
        /// close it (Cancel also closes the insert form), InitInsert opens the insert form and
        /// PerformInsert closes it; each binds the records again, as Delete does.
        /// </summary>
        private void PerformBuiltInCommand(RadListViewCommandEventArgs e)
        {
            // This is null for insert and empty items, so Edit and Update do nothing for them.
            RadListViewDataItem dataItem = e.ListViewItem as RadListViewDataItem;
            switch (e.CommandName)
            {
                case "Edit":
                    // A repeated Edit on an already edited index is ignored, so each index is
                    // stored only once.
                    if (dataItem != null && !EditIndexes.Contains(dataItem.DataItemIndex))
                    {
                        EditIndexes.Add(dataItem.DataItemIndex);
                    }
                    break;
                case "Update":
                    if (dataItem != null)
                    {
                        // Update only closes the edit template; saving the entered values is not
                        // done here.
                        EditIndexes.Remove(dataItem.DataItemIndex);
                    }
                    break;
                case "Cancel":
                    // Cancel on the insert form hides that form; on a record, it closes that
                    // record's edit template.
                    if (e.ListViewItem is RadListViewInsertItem)
                    {
                        InsertItemPosition = RadListViewInsertItemPosition.None;
                    }
                    else if (dataItem != null)
                    {
                        EditIndexes.Remove(dataItem.DataItemIndex);
                    }
                    break;
                case "InitInsert":
                    if (InsertItemPosition == RadListViewInsertItemPosition.None)
                    {
                        InsertItemPosition = RadListViewInsertItemPosition.FirstItem;
                    }
                    break;
                case "PerformInsert":
                    InsertItemPosition = RadListViewInsertItemPosition.None;
                    break;
                // Delete changes no state here but still reaches Rebind, so the list is bound
                // again after the handlers have run.
                case "Delete":
                    break;
                // Unknown command names return before Rebind, so custom commands cause no new
                // binding.
                default:
                    return;
            }
            // Every handled command binds again, which raises NeedDataSource and rebuilds all
            // items.
            Rebind();
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            // Only the wrapped commands coming from items are handled here, and returning true
            // stops them from bubbling past the list view.
            RadListViewCommandEventArgs commandArgs = args as RadListViewCommandEventArgs;
            if (commandArgs != null)
            {
                OnItemCommand(commandArgs);
                return true;
            }
            return false;
        }
    }
}
