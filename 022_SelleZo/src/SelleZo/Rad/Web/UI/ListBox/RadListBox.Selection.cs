using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The selection the client posts back: the index of the selected item, in a hidden field named
    /// by the list's unique id; a posted index other than the selected one selects that item and
    /// raises SelectedIndexChanged.
    /// </summary>
    public partial class RadListBox : IPostBackDataHandler
    {
        private static readonly object EventSelectedIndexChanged = new object();

        public event EventHandler SelectedIndexChanged
        {
            add { Events.AddHandler(EventSelectedIndexChanged, value); }
            remove { Events.RemoveHandler(EventSelectedIndexChanged, value); }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedIndex.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int index;
            if (!int.TryParse(postCollection[postDataKey], NumberStyles.Integer, CultureInfo.InvariantCulture, out index) || index == SelectedIndex)
            {
                return false;
            }
            SelectedIndex = index;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            OnSelectedIndexChanged(EventArgs.Empty);
        }

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventSelectedIndexChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
