using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Base of the text-entry controls: a span holding one input whose value is posted under the
    /// control's unique id. Derived controls decide how the text is shown and read back.
    /// </summary>
    [ValidationProperty("Text")]
    public abstract partial class RadInputControl : RadWebControl, IPostBackDataHandler, IEditableTextControl
    {
        private static readonly object EventTextChanged = new object();

        protected RadInputControl()
            : base(HtmlTextWriterTag.Span)
        {
        }

        [DefaultValue("")]
        public virtual string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        [DefaultValue(false)]
        /// <summary>The style of the box while it is read-only (its CSS class is added to the input's).</summary>
        public System.Web.UI.WebControls.Style ReadOnlyStyle
        {
            get { return readOnlyStyle ?? (readOnlyStyle = new System.Web.UI.WebControls.Style()); }
        }

        private System.Web.UI.WebControls.Style readOnlyStyle;

        public virtual bool ReadOnly
        {
            get { return GetViewStateValue("ReadOnly", false); }
            set { ViewState["ReadOnly"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool AutoPostBack
        {
            get { return GetViewStateValue("AutoPostBack", false); }
            set { ViewState["AutoPostBack"] = value; }
        }

        public event EventHandler TextChanged
        {
            add { Events.AddHandler(EventTextChanged, value); }
            remove { Events.RemoveHandler(EventTextChanged, value); }
        }

        protected virtual void OnTextChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventTextChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>The text the input shows.</summary>
        protected virtual string GetEditValue()
        {
            return Text;
        }

        /// <summary>Takes the text the browser posted.</summary>
        protected virtual void SetPostedValue(string value)
        {
            Text = value;
        }

        /// <summary>Writes the input element itself; the span around it is written by the base.</summary>
        protected virtual void RenderInput(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            AddInputAttributes(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, GetEditValue());
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        /// <summary>Name, id, and the read-only, disabled and auto-postback attributes.</summary>
        protected void AddInputAttributes(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_text");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, ReadOnly && !string.IsNullOrEmpty(ReadOnlyStyle.CssClass) ? "riTextBox " + ReadOnlyStyle.CssClass : "riTextBox");
            if (ReadOnly)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
            }
            if (!IsEnabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
            if (AutoPostBack && Page != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, string.Empty));
            }
            if (!string.IsNullOrEmpty(EmptyMessage))
            {
                writer.AddAttribute("placeholder", EmptyMessage);
            }
            if (!string.IsNullOrEmpty(ClientEvents.OnFocus))
            {
                writer.AddAttribute("data-onfocus", ClientEvents.OnFocus);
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

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            string css = "RadInput RadInput_" + RuntimeSkin;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? css : css + " " + CssClass);
            if (!Width.IsEmpty)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // A shown button (ButtonContainer, which a derived control adds to its children) goes
            // on the side ButtonsPosition names.
            bool button = ShowButton && HasControls();
            if (button && ButtonsPosition == InputButtonsPosition.Left)
            {
                RenderChildren(writer);
            }
            RenderInput(writer);
            if (button && ButtonsPosition == InputButtonsPosition.Right)
            {
                RenderChildren(writer);
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return LoadPostData(postDataKey, postCollection);
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            OnTextChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Reads the posted text; read-only and disabled inputs keep their value. Returns true when
        /// the value changed.
        /// </summary>
        protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || ReadOnly || !IsEnabled)
            {
                return false;
            }
            string before = GetEditValue();
            if (string.Equals(before, posted, StringComparison.Ordinal))
            {
                return false;
            }
            SetPostedValue(posted);
            return true;
        }
    }
}
