using System;
using System.ComponentModel;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>How the items of a combo box are filtered by the text typed in it.</summary>
    public enum RadComboBoxFilter
    {
        None = 0,
        Contains = 1,
        StartsWith = 2
    }

    /// <summary>A combo box item bound to its record (ItemDataBound).</summary>
    public class RadComboBoxItemEventArgs : EventArgs
    {
        public RadComboBoxItemEventArgs(RadComboBoxItem item)
        {
            Item = item;
        }

        public RadComboBoxItem Item { get; private set; }
    }

    /// <summary>The combo box's state as its client script reads it.</summary>
    public class RadComboBoxClientState
    {
        public string Value { get; set; }

        public string Text { get; set; }

        public bool Enabled { get; set; }

        public string EmptyMessage { get; set; }
    }

    public delegate void RadComboBoxItemEventHandler(object sender, RadComboBoxItemEventArgs e);

    /// <summary>
    /// A load-on-demand request: the text typed and the items the client has; the handler adds the
    /// items and says whether they are the last, with a message under them.
    /// </summary>
    public class RadComboBoxItemsRequestedEventArgs : EventArgs
    {
        public RadComboBoxItemsRequestedEventArgs(string text, int numberOfItems)
        {
            Text = text;
            NumberOfItems = numberOfItems;
            EndOfItems = true;
        }

        public string Text { get; private set; }

        /// <summary>The combo's selected value when the items were requested.</summary>
        public string Value { get; internal set; }

        public int NumberOfItems { get; private set; }

        public bool EndOfItems { get; set; }

        public string Message { get; set; }
    }

    public delegate void RadComboBoxItemsRequestedEventHandler(object sender, RadComboBoxItemsRequestedEventArgs e);

    public partial class RadComboBox
    {
        private static readonly object EventItemDataBound = new object();
        private static readonly object EventItemsRequested = new object();

        /// <summary>How the client filters the items by the text typed.</summary>
        [DefaultValue(RadComboBoxFilter.None)]
        public virtual RadComboBoxFilter Filter
        {
            get { return ViewState["Filter"] == null ? RadComboBoxFilter.None : (RadComboBoxFilter)ViewState["Filter"]; }
            set { ViewState["Filter"] = value; }
        }

        /// <summary>The text the input shows while it is empty.</summary>
        [DefaultValue("")]
        public virtual string EmptyMessage
        {
            get { return (string)ViewState["EmptyMessage"] ?? string.Empty; }
            set { ViewState["EmptyMessage"] = value; }
        }

        /// <summary>Whether the client highlights the item under the mouse when items are made from a template.</summary>
        [DefaultValue(false)]
        public virtual bool HighlightTemplatedItems
        {
            get { return ViewState["HighlightTemplatedItems"] != null && (bool)ViewState["HighlightTemplatedItems"]; }
            set { ViewState["HighlightTemplatedItems"] = value; }
        }

        /// <summary>Whether the client selects the first item that matches the text typed.</summary>
        [DefaultValue(true)]
        public virtual bool MarkFirstMatch
        {
            get { return ViewState["MarkFirstMatch"] == null || (bool)ViewState["MarkFirstMatch"]; }
            set { ViewState["MarkFirstMatch"] = value; }
        }

        /// <summary>The client function called when the selection changes.</summary>
        [DefaultValue("")]
        public virtual string OnClientSelectedIndexChanged
        {
            get { return (string)ViewState["OnClientSelectedIndexChanged"] ?? string.Empty; }
            set { ViewState["OnClientSelectedIndexChanged"] = value; }
        }

        /// <summary>The client function called when the input loses the focus.</summary>
        [DefaultValue("")]
        public virtual string OnClientBlur
        {
            get { return (string)ViewState["OnClientBlur"] ?? string.Empty; }
            set { ViewState["OnClientBlur"] = value; }
        }

        /// <summary>The template each bound item is made from; its controls are found through the item.</summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadComboBoxItem))]
        public virtual ITemplate ItemTemplate { get; set; }

        /// <summary>The template of the header shown above the items of the drop-down.</summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadComboBox))]
        public virtual ITemplate HeaderTemplate { get; set; }

        /// <summary>The state the client script starts from, as JSON.</summary>
        protected virtual string SaveClientState()
        {
            return new JavaScriptSerializer().Serialize(new RadComboBoxClientState
            {
                Value = SelectedValue,
                Text = Text,
                Enabled = Enabled,
                EmptyMessage = EmptyMessage
            });
        }

        /// <summary>The hidden field "{ClientID}_ClientState" that carries the client state.</summary>
        public virtual void RenderClientStateField(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_ClientState");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, ClientID + "_ClientState");
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, SaveClientState());
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            RenderClientStateField(writer);
            base.RenderEndTag(writer);
        }

        public event RadComboBoxItemEventHandler ItemDataBound
        {
            add { Events.AddHandler(EventItemDataBound, value); }
            remove { Events.RemoveHandler(EventItemDataBound, value); }
        }

        public event RadComboBoxItemsRequestedEventHandler ItemsRequested
        {
            add { Events.AddHandler(EventItemsRequested, value); }
            remove { Events.RemoveHandler(EventItemsRequested, value); }
        }

        protected virtual void OnItemDataBound(RadComboBoxItemEventArgs e)
        {
            var handler = (RadComboBoxItemEventHandler)Events[EventItemDataBound];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnItemsRequested(RadComboBoxItemsRequestedEventArgs e)
        {
            var handler = (RadComboBoxItemsRequestedEventHandler)Events[EventItemsRequested];
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
