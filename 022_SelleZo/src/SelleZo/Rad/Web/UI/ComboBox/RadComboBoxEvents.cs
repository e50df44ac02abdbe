using System;
using System.ComponentModel;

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
