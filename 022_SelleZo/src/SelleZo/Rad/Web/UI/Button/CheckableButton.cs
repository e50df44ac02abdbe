/*
 * Abstract check box control. It renders a span holding a checkbox input named with the UniqueID,
 * plus an optional label. On postback it compares whether the box was posted with the stored
 * Checked value and raises CheckedChanged only when the two differ. Checked is a nullable bool
 * kept in view state, so a null value reads as unchecked for rendering and for ICheckBoxControl.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI.ButtonBase
{
    /// <summary>
    /// A button that is checked or not: written as a check box input with its label. The box is
    /// checked after a postback when the browser posted it.
    /// </summary>
    public abstract class CheckableButton : RadWebControl, ICheckBoxControl, IPostBackDataHandler
    {
        /// <summary>
        /// Key into the control's Events list. It is a single static instance, so adding, removing
        /// and raising all find the same handler entry on every control.
        /// </summary>
        private static readonly object EventCheckedChanged = new object();

        protected CheckableButton()
            : base(HtmlTextWriterTag.Span)
        {
        }

        /// <summary>Checked, unchecked, or neither (null) for a box that has no state yet.</summary>
        [DefaultValue(false)]
        public virtual bool? Checked
        {
            // A null value survives postbacks that do not post the box, because it compares as
            // unchecked; posting the box turns it into true.
            get { return GetViewStateValue<bool?>("Checked", false); }
            set { ViewState["Checked"] = value; }
        }

        bool ICheckBoxControl.Checked
        {
            // Null reads as false here.
            get { return Checked == true; }
            set { Checked = value; }
        }

        [DefaultValue("")]
        public virtual string Text
        {
            get { return GetViewStateValue("Text", string.Empty); }
            set { ViewState["Text"] = value; }
        }

        [DefaultValue(false)]
        public virtual bool AutoPostBack
        {
            get { return GetViewStateValue("AutoPostBack", false); }
            set { ViewState["AutoPostBack"] = value; }
        }

        public event EventHandler CheckedChanged
        {
            add { Events.AddHandler(EventCheckedChanged, value); }
            remove { Events.RemoveHandler(EventCheckedChanged, value); }
        }

        protected virtual void OnCheckedChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventCheckedChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // An unchecked box posts nothing, so the page is asked to call LoadPostData anyway.
            if (Page != null)
            {
                Page.RegisterRequiresPostBack(this);
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            string css = "RadCheckBox RadCheckBox_" + RuntimeSkin;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? css : css + " " + CssClass);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string inputId = ClientID + "_input";
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, inputId);
            if (Checked == true)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            }
            if (!IsEnabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
            if (AutoPostBack && Page != null)
            {
                // The click posts the form with an empty event argument, and the new state is then
                // read from the posted field in LoadPostData.
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, Page.ClientScript.GetPostBackEventReference(this, string.Empty));
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            if (Text.Length > 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.For, inputId);
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                // Text is HTML-encoded, so any markup in it is shown literally.
                writer.Write(HttpUtility.HtmlEncode(Text));
                writer.RenderEndTag();
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // Browsers do not post disabled inputs, so a disabled control keeps its state rather
            // than reading as unchecked.
            if (!IsEnabled)
            {
                return false;
            }
            // A checked box posts its name and an unchecked one posts nothing, so presence alone
            // decides. For example, with Checked true and the field absent, posted is false,
            // Checked becomes false and true is returned, so CheckedChanged is raised.
            bool posted = postCollection[postDataKey] != null;
            if (posted == (Checked == true))
            {
                return false;
            }
            Checked = posted;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            OnCheckedChanged(EventArgs.Empty);
        }
    }
}
