/*
 * Declares the handler signature for a combo box's selection change and the arguments it receives,
 * which are the text and value after the change and before it.
 */
using System;

namespace SelleZo.Rad.Web.UI
{
    public delegate void RadComboBoxSelectedIndexChangedEventHandler(object sender, RadComboBoxSelectedIndexChangedEventArgs e);

    /// <summary>The combo box's text and value after a postback changed its selection, and before.</summary>
    public class RadComboBoxSelectedIndexChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The parameters alternate new and old values in the order text, old text, value, old
        /// value, so callers must keep this order.
        /// </summary>
        public RadComboBoxSelectedIndexChangedEventArgs(string text, string oldText, string value, string oldValue)
        {
            Text = text;
            OldText = oldText;
            Value = value;
            OldValue = oldValue;
        }

        public string Text { get; private set; }

        public string OldText { get; private set; }

        public string Value { get; private set; }

        public string OldValue { get; private set; }
    }
}
