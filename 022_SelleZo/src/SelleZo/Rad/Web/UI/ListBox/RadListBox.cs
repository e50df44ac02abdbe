using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    public enum ListBoxVerticalAlign
    {
        Top,
        Middle,
        Bottom
    }

    public enum ListBoxHorizontalAlign
    {
        Left,
        Center,
        Right
    }

    public enum ListBoxButtonPosition
    {
        Right,
        Left,
        Top,
        Bottom
    }

    /// <summary>Whether transferring an item moves it to the other list or copies it there.</summary>
    public enum ListBoxTransferMode
    {
        Move,
        Copy
    }

    public delegate void RadListBoxItemEventHandler(object sender, RadListBoxItemEventArgs e);

    public delegate void RadListBoxTransferringEventHandler(object sender, RadListBoxTransferringEventArgs e);

    public delegate void RadListBoxTransferredEventHandler(object sender, RadListBoxTransferredEventArgs e);

    public class RadListBoxItemEventArgs : EventArgs
    {
        public RadListBoxItemEventArgs(RadListBoxItem item)
        {
            Item = item;
        }

        public RadListBoxItem Item { get; private set; }
    }

    /// <summary>Items about to go from one list to the other; Cancel stops the transfer.</summary>
    public class RadListBoxTransferringEventArgs : EventArgs
    {
        public RadListBoxTransferringEventArgs(IList<RadListBoxItem> items, RadListBox sourceListBox, RadListBox destinationListBox)
        {
            Items = items;
            SourceListBox = sourceListBox;
            DestinationListBox = destinationListBox;
        }

        public IList<RadListBoxItem> Items { get; private set; }

        public RadListBox SourceListBox { get; private set; }

        public RadListBox DestinationListBox { get; private set; }

        public bool Cancel { get; set; }
    }

    public class RadListBoxTransferredEventArgs : EventArgs
    {
        public RadListBoxTransferredEventArgs(IList<RadListBoxItem> items, RadListBox sourceListBox, RadListBox destinationListBox)
        {
            Items = items;
            SourceListBox = sourceListBox;
            DestinationListBox = destinationListBox;
        }

        public IList<RadListBoxItem> Items { get; private set; }

        public RadListBox SourceListBox { get; private set; }

        public RadListBox DestinationListBox { get; private set; }
    }

    /// <summary>Size and place of the transfer buttons.</summary>
    public class ListBoxButtonSettings
    {
        public Unit AreaWidth { get; set; }

        public Unit AreaHeight { get; set; }

        public ListBoxVerticalAlign VerticalAlign { get; set; }

        public ListBoxHorizontalAlign HorizontalAlign { get; set; }

        public ListBoxButtonPosition Position { get; set; }

        public bool ShowTransferAll { get; set; }
    }

    /// <summary>Captions of the transfer buttons.</summary>
    public class RadListBoxLocalization
    {
        public string ToRight { get; set; }

        public string ToLeft { get; set; }
    }

    /// <summary>
    /// An item of a list box; DataItem is the data item it was bound from. The list's ItemTemplate
    /// is instantiated in it, so FindControl finds the template's controls.
    /// </summary>
    public class RadListBoxItem : Control, INamingContainer
    {
        private readonly Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public RadListBoxItem()
        {
        }

        public RadListBoxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }

        public string Value { get; set; }

        public string ToolTip { get; set; }

        public object DataItem { get; set; }

        public bool Selected { get; set; }

        internal RadListBoxItemCollection Owner { get; set; }

        /// <summary>The item's position in the list that holds it; -1 when none holds it.</summary>
        public int Index
        {
            get { return Owner != null ? Owner.IndexOf(this) : -1; }
        }

        /// <summary>Takes the item out of the list that holds it.</summary>
        public void Remove()
        {
            if (Owner != null)
            {
                Owner.Remove(this);
            }
        }

        /// <summary>Custom attributes of the item; a missing one reads null.</summary>
        public RadTreeNode.NodeAttributes Attributes
        {
            get { return new RadTreeNode.NodeAttributes(attributes); }
        }

        internal object[] Save()
        {
            return new object[] { Text, Value, ToolTip, attributes.Keys.ToArray(), attributes.Values.ToArray(), Selected };
        }

        internal static RadListBoxItem Load(object[] state)
        {
            var item = new RadListBoxItem((string)state[0], (string)state[1]) { ToolTip = (string)state[2], Selected = (bool)state[5] };
            var keys = (string[])state[3];
            var values = (string[])state[4];
            for (int i = 0; i < keys.Length; i++)
                item.attributes[keys[i]] = values[i];
            return item;
        }
    }

    public class RadListBoxItemCollection : Collection<RadListBoxItem>
    {
        protected override void InsertItem(int index, RadListBoxItem item)
        {
            base.InsertItem(index, item);
            item.Owner = this;
        }

        protected override void SetItem(int index, RadListBoxItem item)
        {
            Release(this[index]);
            base.SetItem(index, item);
            item.Owner = this;
        }

        protected override void RemoveItem(int index)
        {
            Release(this[index]);
            base.RemoveItem(index);
        }

        // An item moved to another list already belongs to that one.
        private void Release(RadListBoxItem item)
        {
            if (item.Owner == this)
                item.Owner = null;
        }

        protected override void ClearItems()
        {
            foreach (RadListBoxItem item in this)
                Release(item);
            base.ClearItems();
        }
    }

    /// <summary>The container the list's HeaderTemplate is instantiated in, shown above the items.</summary>
    public class RadListBoxHeader : Control, INamingContainer
    {
    }

    /// <summary>
    /// A list of items, bound from a data source (DataTextField, DataValueField) or added in code
    /// and kept in view state; items can be transferred to the list TransferToID names.
    /// Transfer calls the Transferring and Transferred events of this list.
    /// </summary>
    [EmbeddedSkin("ListBox")]
    public partial class RadListBox : ControlItemContainer, IPostBackEventHandler, INamingContainer
    {
        private readonly RadListBoxItemCollection items = new RadListBoxItemCollection();
        private readonly ListBoxButtonSettings buttonSettings = new ListBoxButtonSettings();
        private readonly RadListBoxLocalization localization = new RadListBoxLocalization();

        public RadListBoxItemCollection Items
        {
            get { return items; }
        }

        public ListBoxButtonSettings ButtonSettings
        {
            get { return buttonSettings; }
        }

        public RadListBoxLocalization Localization
        {
            get { return localization; }
        }

        public override object DataSource { get; set; }

        public override string DataTextField { get; set; }

        public override string DataValueField { get; set; }

        /// <summary>The data source field that keys each item (set by 080's list box designer).</summary>
        public string DataKeyField { get; set; }

        /// <summary>The data source field the items are sorted by (set by 080's list box designer).</summary>
        public string DataSortField { get; set; }

        /// <summary>Whether the user may move items up and down (set by 080's list box designer).</summary>
        public bool AllowReorder { get; set; }

        /// <summary>Whether an item may be transferred to a list that already holds it (set by 080's list box designer).</summary>
        public bool AllowTransferDuplicates { get; set; }

        public bool AllowTransfer { get; set; }

        public bool AllowDelete { get; set; }

        public bool AllowTransferOnDoubleClick { get; set; }

        public bool AutoPostBackOnTransfer { get; set; }

        public ListBoxTransferMode TransferMode { get; set; }

        public string TransferToID { get; set; }

        /// <summary>The hint the list shows while it holds no items.</summary>
        public string EmptyMessage { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadListBoxHeader))]
        public ITemplate HeaderTemplate { get; set; }

        /// <summary>The template of each bound item, instantiated in the item before ItemDataBound.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadListBoxItem))]
        public ITemplate ItemTemplate { get; set; }

        private RadListBoxHeader header;

        /// <summary>The controls of the HeaderTemplate (FindControl finds them by their IDs).</summary>
        public RadListBoxHeader Header
        {
            get
            {
                EnsureChildControls();
                return header;
            }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            header = new RadListBoxHeader { ID = "Header" };
            if (HeaderTemplate != null)
                HeaderTemplate.InstantiateIn(header);
            Controls.Add(header);
        }

        /// <summary>Name of the client function called when the list has loaded.</summary>
        public string OnClientLoad { get; set; }

        /// <summary>Name of the client function called before a double-clicked item is handled.</summary>
        public string OnClientItemDoubleClicking { get; set; }

        public event EventHandler DataBound;

        public event RadListBoxItemEventHandler ItemDataBound;

        public event RadListBoxTransferringEventHandler Transferring;

        public event RadListBoxTransferredEventHandler Transferred;

        /// <summary>Whether a click on an item posts back its index, which selects it and raises SelectedIndexChanged.</summary>
        public bool AutoPostBack
        {
            get { return GetViewStateValue("AutoPostBack", false); }
            set { ViewState["AutoPostBack"] = value; }
        }

        /// <summary>The first item of the value; null when none has it.</summary>
        /// <summary>The first selected item; null when none is.</summary>
        public RadListBoxItem SelectedItem
        {
            get { return items.FirstOrDefault(i => i.Selected); }
        }

        /// <summary>The index of the first selected item; -1 when none is. Setting it selects that item alone.</summary>
        public int SelectedIndex
        {
            get { return items.IndexOf(SelectedItem); }
            set
            {
                for (int i = 0; i < items.Count; i++)
                    items[i].Selected = i == value;
            }
        }

        /// <summary>
        /// The value of the selected item, empty when none is; setting it selects the item with that
        /// value alone (none when no item has it).
        /// </summary>
        public string SelectedValue
        {
            get
            {
                var item = SelectedItem;
                return item == null ? string.Empty : item.Value;
            }
            set
            {
                foreach (var item in items)
                    item.Selected = item.Value == value;
            }
        }

        public RadListBoxItem FindItemByValue(string value)
        {
            return items.FirstOrDefault(i => i.Value == value);
        }

        /// <summary>The first item that matches, or null.</summary>
        public RadListBoxItem FindItem(System.Predicate<RadListBoxItem> match)
        {
            return items.FirstOrDefault(i => match(i));
        }

        /// <summary>
        /// Replaces the items with one per data item (text and value read from the named fields,
        /// or the data item itself), raising ItemDataBound for each and DataBound at the end.
        /// </summary>
        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            items.Clear();
            var source = DataSource as IEnumerable;
            if (source != null)
            {
                foreach (object dataItem in source)
                {
                    var item = new RadListBoxItem(GetField(dataItem, DataTextField), GetField(dataItem, DataValueField)) { DataItem = dataItem };
                    items.Add(item);
                    if (ItemTemplate != null)
                        ItemTemplate.InstantiateIn(item);
                    ItemDataBound?.Invoke(this, new RadListBoxItemEventArgs(item));
                }
            }
            DataBound?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sends the items to the destination list (a copy in Copy mode); false when a Transferring
        /// handler cancelled.
        /// </summary>
        public bool Transfer(IList<RadListBoxItem> transferred, RadListBox destination)
        {
            return Transfer(transferred, this, destination);
        }

        /// <summary>
        /// Sends the items of the source list to the destination list; this list (the one whose buttons transfer)
        /// raises Transferring and Transferred.
        /// </summary>
        public bool Transfer(IList<RadListBoxItem> transferred, RadListBox source, RadListBox destination)
        {
            var transferring = new RadListBoxTransferringEventArgs(transferred, source, destination);
            Transferring?.Invoke(this, transferring);
            if (transferring.Cancel)
                return false;

            foreach (RadListBoxItem item in transferred)
            {
                destination.Items.Add(TransferMode == ListBoxTransferMode.Copy ? RadListBoxItem.Load(item.Save()) : item);
                if (TransferMode == ListBoxTransferMode.Move)
                    source.Items.Remove(item);
            }
            Transferred?.Invoke(this, new RadListBoxTransferredEventArgs(transferred, source, destination));
            return true;
        }

        /// <summary>
        /// A transfer the client posts back (AutoPostBackOnTransfer): "Transfer:i" sends this list's item i to the
        /// list TransferToID names, "TransferBack:i" that list's item i to this one; the item is selected first. An
        /// item's click (AutoPostBack) posts its index alone, which selects it and raises SelectedIndexChanged.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            string[] command = eventArgument.Split(':');
            if (command.Length == 1)
            {
                SelectedIndex = int.Parse(eventArgument, System.Globalization.CultureInfo.InvariantCulture);
                OnSelectedIndexChanged(EventArgs.Empty);
                return;
            }
            var other = (RadListBox)NamingContainer.FindControl(TransferToID);
            RadListBox source = command[0] == "TransferBack" ? other : this;
            source.SelectedIndex = int.Parse(command[1]);
            Transfer(new[] { source.SelectedItem }, source, source == this ? other : this);
        }

        private static string GetField(object dataItem, string field)
        {
            object value = string.IsNullOrEmpty(field) ? dataItem : DataBinder.GetPropertyValue(dataItem, field);
            return value == null ? null : value.ToString();
        }

        protected override object SaveViewState()
        {
            return new object[] { base.SaveViewState(), items.Select(i => i.Save()).ToArray() };
        }

        protected override void LoadViewState(object savedState)
        {
            var state = (object[])savedState;
            base.LoadViewState(state[0]);
            items.Clear();
            foreach (object[] item in (object[])state[1])
                items.Add(RadListBoxItem.Load(item));
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "RadListBox RadListBox_" + RuntimeSkin);
            if (!string.IsNullOrEmpty(TransferToID))
                writer.AddAttribute("data-transfer-to", TransferToID);
            if (!string.IsNullOrEmpty(OnClientLoad))
                writer.AddAttribute("data-onclientload", OnClientLoad);
            if (!string.IsNullOrEmpty(OnClientItemDoubleClicking))
                writer.AddAttribute("data-onclientitemdoubleclicking", OnClientItemDoubleClicking);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (HeaderTemplate != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rlbHeader");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                Header.RenderControl(writer);
                writer.RenderEndTag();
            }
            if (items.Count == 0 && !string.IsNullOrEmpty(EmptyMessage))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rlbEmptyMessage");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.WriteEncodedText(EmptyMessage);
                writer.RenderEndTag();
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "rlbList");
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (RadListBoxItem item in items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, item.Selected ? "rlbItem rlbSelected" : "rlbItem");
                if (item.Value != null)
                    writer.AddAttribute("data-value", item.Value);
                if (!string.IsNullOrEmpty(item.ToolTip))
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip);
                foreach (string key in item.Attributes.Keys)
                    writer.AddAttribute("data-" + key, item.Attributes[key]);
                if (AutoPostBack && Page != null)
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, Page.ClientScript.GetPostBackEventReference(this, items.IndexOf(item).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (item.HasControls())
                    item.RenderControl(writer);
                else
                    writer.WriteEncodedText(item.Text ?? string.Empty);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
