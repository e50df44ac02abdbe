using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Combo box: a list of items bound from a data source, one of which is selected. When the
    /// user may only pick (UIReadOnly), it is written as a select element; when the user may type,
    /// as a text input with the items as its suggestions.
    /// With load on demand the items come through a callback: the client sends the typed text and
    /// the number of items it already has, and gets the next items back (ItemsPerRequest at a time
    /// when a "more results" box or virtual scrolling is on).
    /// </summary>
    [EmbeddedSkin("ComboBox")]
    [ValidationProperty("Text")]
    public partial class RadComboBox : ControlItemContainer, IPostBackDataHandler, ICallbackEventHandler
    {
        private static readonly object EventSelectedIndexChanged = new object();

        private RadComboBoxItemCollection items;
        private RadComboBoxLocalization localization;
        private string cachedSelectedValue;
        private RadComboBoxSelectedIndexChangedEventArgs pendingChange;
        private bool isCallback;

        public RadComboBox()
        {
            items = new RadComboBoxItemCollection(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadComboBoxItemCollection Items
        {
            get { return items; }
        }

        public RadComboBoxLocalization Localization
        {
            get { return localization ?? (localization = new RadComboBoxLocalization()); }
        }

        /// <summary>The text in the box: the typed text, or the selected item's text.</summary>
        [DefaultValue("")]
        public virtual string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        [DefaultValue("")]
        public override string DataTextField
        {
            get { return (string)ViewState["DataTextField"] ?? string.Empty; }
            set { ViewState["DataTextField"] = value; }
        }

        /// <summary>The format the bound text is shown in ("{0}" holds the value); empty for none.</summary>
        [DefaultValue("")]
        public virtual string DataTextFormatString
        {
            get { return (string)ViewState["DataTextFormatString"] ?? string.Empty; }
            set { ViewState["DataTextFormatString"] = value; }
        }

        /// <summary>The index of the first item with the text, or -1; ignoreCase compares without case.</summary>
        public int FindItemIndexByText(string text, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.Ordinal;
            for (int i = 0; i < Items.Count; i++)
            {
                if (string.Equals(Items[i].Text, text, comparison))
                {
                    return i;
                }
            }
            return -1;
        }

        [DefaultValue("")]
        public override string DataValueField
        {
            get { return (string)ViewState["DataValueField"] ?? string.Empty; }
            set { ViewState["DataValueField"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool AppendDataBoundItems
        {
            get { return ViewState["AppendDataBoundItems"] != null && (bool)ViewState["AppendDataBoundItems"]; }
            set { ViewState["AppendDataBoundItems"] = value; }
        }

        /// <summary>Whether the user may type text that is none of the items.</summary>
        [DefaultValue(false)]
        public virtual bool AllowCustomText
        {
            get { return ViewState["AllowCustomText"] != null && (bool)ViewState["AllowCustomText"]; }
            set { ViewState["AllowCustomText"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool AutoPostBack
        {
            get { return ViewState["AutoPostBack"] != null && (bool)ViewState["AutoPostBack"]; }
            set { ViewState["AutoPostBack"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool EnableLoadOnDemand
        {
            get { return ViewState["EnableLoadOnDemand"] != null && (bool)ViewState["EnableLoadOnDemand"]; }
            set { ViewState["EnableLoadOnDemand"] = value; }
        }

        /// <summary>Load on demand where the control binds the requested items itself.</summary>
        [DefaultValue(false)]
        public virtual bool EnableAutomaticLoadOnDemand
        {
            get { return ViewState["EnableAutomaticLoadOnDemand"] != null && (bool)ViewState["EnableAutomaticLoadOnDemand"]; }
            set { ViewState["EnableAutomaticLoadOnDemand"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool ShowMoreResultsBox
        {
            get { return ViewState["ShowMoreResultsBox"] != null && (bool)ViewState["ShowMoreResultsBox"]; }
            set { ViewState["ShowMoreResultsBox"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool EnableVirtualScrolling
        {
            get { return ViewState["EnableVirtualScrolling"] != null && (bool)ViewState["EnableVirtualScrolling"]; }
            set { ViewState["EnableVirtualScrolling"] = value; }
        }

        /// <summary>Items sent per load-on-demand request; all of them when not positive.</summary>
        [DefaultValue(-1)]
        public virtual int ItemsPerRequest
        {
            get { return ViewState["ItemsPerRequest"] == null ? -1 : (int)ViewState["ItemsPerRequest"]; }
            set { ViewState["ItemsPerRequest"] = value; }
        }

        /// <summary>The text the items are filtered by in a load-on-demand request.</summary>
        [Browsable(false)]
        public string FilterText { get; set; }

        /// <summary>How many items the client already has in a load-on-demand request.</summary>
        [Browsable(false)]
        public int NumberOfItems { get; protected set; }

        /// <summary>The text under the items in a load-on-demand answer.</summary>
        [Browsable(false)]
        public string ShowMoreResultsMessage { get; set; }

        /// <summary>Whether the load-on-demand answer holds the last items.</summary>
        [Browsable(false)]
        public bool EndOfItems { get; protected set; }

        /// <summary>True while the control answers a load-on-demand request.</summary>
        protected bool IsCallback
        {
            get { return isCallback; }
        }

        protected internal bool LoadOnDemandIsEnabled
        {
            get { return EnableLoadOnDemand || EnableAutomaticLoadOnDemand; }
        }

        /// <summary>Whether the user can only pick an item and not type.</summary>
        protected internal virtual bool UIReadOnly
        {
            get { return !AllowCustomText && !LoadOnDemandIsEnabled; }
        }

        [Browsable(false)]
        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Selected)
                    {
                        return i;
                    }
                }
                return -1;
            }
            set
            {
                ClearSelection();
                if (value >= 0 && value < Items.Count)
                {
                    Items[value].Selected = true;
                    Text = Items[value].Text;
                }
            }
        }

        [Browsable(false)]
        public RadComboBoxItem SelectedItem
        {
            get
            {
                int index = SelectedIndex;
                return index == -1 ? null : Items[index];
            }
        }

        /// <summary>
        /// The selected item's value. A value no item has yet is kept and selected once the items
        /// are bound.
        /// </summary>
        [Browsable(false)]
        public string SelectedValue
        {
            get
            {
                RadComboBoxItem item = SelectedItem;
                return item == null ? string.Empty : item.Value;
            }
            set
            {
                RadComboBoxItem item = Items.FindItemByValue(value);
                if (item != null)
                {
                    item.Selected = true;
                    Text = item.Text;
                    cachedSelectedValue = null;
                }
                else
                {
                    ClearSelection();
                    cachedSelectedValue = value;
                }
            }
        }

        public event RadComboBoxSelectedIndexChangedEventHandler SelectedIndexChanged
        {
            add { Events.AddHandler(EventSelectedIndexChanged, value); }
            remove { Events.RemoveHandler(EventSelectedIndexChanged, value); }
        }

        protected virtual void OnSelectedIndexChanged(RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var handler = (RadComboBoxSelectedIndexChangedEventHandler)Events[EventSelectedIndexChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void ClearSelection()
        {
            foreach (RadComboBoxItem item in Items)
            {
                item.Selected = false;
            }
        }

        /// <summary>Makes the item that data binding and view state fill in.</summary>
        protected internal virtual ControlItem CreateItem()
        {
            return new RadComboBoxItem();
        }

        #region Data binding

        /// <summary>
        /// In a load-on-demand request that pages, asks the view for the next ItemsPerRequest
        /// records after those the client has, with their total count.
        /// </summary>
        protected override DataSourceSelectArguments CreateDataSourceSelectArguments()
        {
            DataSourceSelectArguments args = base.CreateDataSourceSelectArguments();
            if (IsCallback && LoadOnDemandIsEnabled && ItemsPerRequest > 0 && (ShowMoreResultsBox || EnableVirtualScrolling))
            {
                DataSourceView view = GetData();
                if (view != null && view.CanPage)
                {
                    args.StartRowIndex = NumberOfItems;
                    args.MaximumRows = ItemsPerRequest;
                    args.RetrieveTotalRowCount = view.CanRetrieveTotalRowCount;
                }
            }
            return args;
        }

        protected override void PerformSelect()
        {
            OnDataBinding(EventArgs.Empty);
            DataSourceView view = GetData();
            // SelectArguments keeps one instance per control; each select gets the arguments anew.
            DataSourceSelectArguments args = SelectArguments;
            DataSourceSelectArguments fresh = CreateDataSourceSelectArguments();
            args.StartRowIndex = fresh.StartRowIndex;
            args.MaximumRows = fresh.MaximumRows;
            args.RetrieveTotalRowCount = fresh.RetrieveTotalRowCount;
            args.SortExpression = fresh.SortExpression;
            view.Select(args, OnDataSourceViewSelectCallback);
            RequiresDataBinding = false;
            MarkAsDataBound();
            OnDataBound(EventArgs.Empty);
        }

        /// <summary>
        /// Binds what the view returned. In a load-on-demand request that pages, it also sets the
        /// "more results" text and whether these are the last items; when the view did not page,
        /// the page is taken from the records in memory.
        /// </summary>
        protected virtual void OnDataSourceViewSelectCallback(IEnumerable data)
        {
            if (IsCallback && LoadOnDemandIsEnabled && (ShowMoreResultsBox || EnableVirtualScrolling))
            {
                ComboBoxInMemoryEnumerableHelper helper = new ComboBoxInMemoryEnumerableHelper();
                bool pagedByView = SelectArguments.MaximumRows > 0 && SelectArguments.RetrieveTotalRowCount;
                int total = pagedByView ? SelectArguments.TotalRowCount : helper.GetCount(data);
                if (ShowMoreResultsBox)
                {
                    SetShowMoreResultsMessage(total);
                }
                SetEndOfItems(total);
                if (!pagedByView)
                {
                    // The arguments then describe the page taken here.
                    SelectArguments.StartRowIndex = NumberOfItems;
                    data = GetNextItems(data, helper);
                }
            }
            PerformDataBinding(data);
        }

        /// <summary>Makes an item of each record, its text and value read from DataTextField and DataValueField.</summary>
        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            if (data != null)
            {
                if (!AppendDataBoundItems && !IsCallback)
                {
                    Items.Clear();
                }
                foreach (object record in data)
                {
                    RadComboBoxItem item = (RadComboBoxItem)CreateItem();
                    item.Text = GetFieldText(record, DataTextField);
                    item.Value = GetFieldText(record, DataValueField);
                    item.DataItem = record;
                    Items.Add(item);
                    if (ItemTemplate != null)
                    {
                        ItemTemplate.InstantiateIn(item);
                        item.DataBind();
                    }
                    OnItemDataBound(new RadComboBoxItemEventArgs(item));
                }
            }
            if (cachedSelectedValue != null)
            {
                SelectedValue = cachedSelectedValue;
            }
        }

        /// <summary>
        /// The records whose text (DataTextField) contains the given text, ignoring case; all
        /// records when the text is empty.
        /// </summary>
        protected IEnumerable FilterData(IEnumerable data, string text)
        {
            List<object> result = new List<object>();
            if (data == null)
            {
                return result;
            }
            foreach (object record in data)
            {
                if (string.IsNullOrEmpty(text) || GetFieldText(record, DataTextField).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    result.Add(record);
                }
            }
            return result;
        }

        /// <summary>The records after those the client has, ItemsPerRequest of them.</summary>
        protected IEnumerable GetNextItems(IEnumerable data, ComboBoxInMemoryEnumerableHelper helper)
        {
            return helper.GetRange(data, NumberOfItems, ItemsPerRequest);
        }

        /// <summary>"Items 1-n out of total" for the items sent so far, or "No matches".</summary>
        protected void SetShowMoreResultsMessage(int totalCount)
        {
            if (totalCount <= 0)
            {
                ShowMoreResultsMessage = Localization.NoMatches;
                return;
            }
            int last = ItemsPerRequest > 0 ? Math.Min(NumberOfItems + ItemsPerRequest, totalCount) : totalCount;
            ShowMoreResultsMessage = string.Format(CultureInfo.CurrentCulture, Localization.ShowMoreFormatString, last, totalCount);
        }

        /// <summary>The answer holds the last items when no more than totalCount remain after it.</summary>
        protected void SetEndOfItems(int totalCount)
        {
            EndOfItems = ItemsPerRequest <= 0 || totalCount <= NumberOfItems + ItemsPerRequest;
        }

        private static string GetFieldText(object record, string field)
        {
            object value = string.IsNullOrEmpty(field) ? record : DataBinder.GetPropertyValue(record, field);
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        #endregion

        #region Load on demand

        /// <summary>
        /// Takes a request for items: {"Text": typed text, "NumberOfItems": items the client has}.
        /// The items it binds replace the control's own.
        /// </summary>
        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            var request = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(eventArgument ?? "{}") ?? new Dictionary<string, object>();
            object text;
            object count;
            FilterText = request.TryGetValue("Text", out text) && text != null ? text.ToString() : string.Empty;
            NumberOfItems = request.TryGetValue("NumberOfItems", out count) && count != null ? Convert.ToInt32(count, CultureInfo.InvariantCulture) : 0;
            isCallback = true;
            try
            {
                // The value selected when the items were requested, before they are cleared.
                string requestedValue = SelectedValue;
                Items.Clear();
                EndOfItems = true;
                if (EnableAutomaticLoadOnDemand)
                {
                    DataBind();
                }
                else if (Events[EventItemsRequested] != null)
                {
                    var requested = new RadComboBoxItemsRequestedEventArgs(FilterText, NumberOfItems);
                    requested.Value = requestedValue;
                    OnItemsRequested(requested);
                    EndOfItems = requested.EndOfItems;
                    ShowMoreResultsMessage = requested.Message;
                }
            }
            finally
            {
                isCallback = false;
            }
        }

        /// <summary>{"Items": [{"Text", "Value"}...], "EndOfItems", "Message"}.</summary>
        string ICallbackEventHandler.GetCallbackResult()
        {
            var list = new List<object>();
            foreach (RadComboBoxItem item in Items)
            {
                list.Add(new Dictionary<string, object> { { "Text", item.Text }, { "Value", item.Value } });
            }
            var result = new Dictionary<string, object>
            {
                { "Items", list },
                { "EndOfItems", EndOfItems },
                { "Message", ShowMoreResultsMessage }
            };
            return new JavaScriptSerializer().Serialize(result);
        }

        #endregion

        #region State and rendering

        protected override object SaveViewState()
        {
            var saved = new List<object>();
            foreach (RadComboBoxItem item in Items)
            {
                saved.Add(new object[] { item.Text, item.Value, item.Selected, item.Checked });
            }
            return new Pair(base.SaveViewState(), saved.ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            Pair pair = savedState as Pair;
            if (pair == null)
            {
                base.LoadViewState(savedState);
                return;
            }
            base.LoadViewState(pair.First);
            Items.Clear();
            foreach (object[] saved in (object[])pair.Second)
            {
                RadComboBoxItem item = (RadComboBoxItem)CreateItem();
                item.Text = (string)saved[0];
                item.Value = (string)saved[1];
                Items.Add(item);
                item.Selected = (bool)saved[2];
                item.Checked = (bool)saved[3];
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
            {
                Page.RegisterRequiresPostBack(this);
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            string css = "RadComboBox RadComboBox_" + RuntimeSkin;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? css : css + " " + CssClass);
            if (!Width.IsEmpty)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (CheckBoxes)
            {
                RenderCheckBoxes(writer);
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_Input");
            if (!IsEnabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
            if (AutoPostBack && Page != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, string.Empty));
            }
            if (UIReadOnly)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rcbInput");
                writer.RenderBeginTag(HtmlTextWriterTag.Select);
                foreach (RadComboBoxItem item in Items)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Value);
                    if (!string.IsNullOrEmpty(item.ToolTip))
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip);
                    }
                    if (item.Selected)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                    }
                    writer.RenderBeginTag(HtmlTextWriterTag.Option);
                    writer.Write(HttpUtility.HtmlEncode(item.Text));
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
                return;
            }
            string listId = ClientID + "_DropDown";
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "rcbInput");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            writer.AddAttribute("list", listId);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Id, listId);
            writer.RenderBeginTag("datalist");
            foreach (RadComboBoxItem item in Items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Text);
                if (!string.IsNullOrEmpty(item.ToolTip))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        /// <summary>
        /// A select posts the chosen value; a text input posts the text, which selects the item
        /// of that text, or none. Returns true when the selection changed.
        /// </summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || !IsEnabled)
            {
                return false;
            }
            string before = SelectedValue;
            string beforeText = Text;
            // A list that loads its items on demand has them on the client: the item chosen there comes in the client state.
            RadComboBoxClientState chosen = LoadOnDemandIsEnabled ? new JavaScriptSerializer().Deserialize<RadComboBoxClientState>(postCollection[ClientID + "_ClientState"] ?? "{}") : null;
            if (chosen != null && !string.IsNullOrEmpty(chosen.Value) && Items.FindItemByValue(chosen.Value) == null)
            {
                Items.Add(new RadComboBoxItem(chosen.Text, chosen.Value));
            }
            if (UIReadOnly)
            {
                SelectedValue = posted;
            }
            else
            {
                RadComboBoxItem item = Items.FindItemByText(posted);
                if (item != null)
                {
                    item.Selected = true;
                }
                else
                {
                    ClearSelection();
                }
                Text = posted;
            }
            pendingChange = before != SelectedValue ? new RadComboBoxSelectedIndexChangedEventArgs(Text, beforeText, SelectedValue, before) : null;
            bool checkedChanged = CheckBoxes && LoadCheckedItems(postCollection);
            return pendingChange != null || checkedChanged;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            if (pendingChange != null)
            {
                OnSelectedIndexChanged(pendingChange);
            }
            RaiseItemChecked();
        }

        #endregion
    }
}
