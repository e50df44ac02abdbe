/*
 * Renders the control as a single input element that acts as a push button, keeping all of its
 * settings in ViewState. AddAttributesToRender picks one of three behaviours: toggle rendering,
 * client-side navigation, or a submit or plain button whose onclick runs OnClientClick and then
 * the OnClientClicked function. On postback the page calls RaisePostBackEvent through
 * IPostBackEventHandler. That method validates first, then raises Click, then Command, and Command
 * also bubbles up to parent controls, so handlers can rely on Page.IsValid already being set.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Push button written as a submit input. When pressed it validates its group (unless told
    /// not to), raises Click and Command, and bubbles the command to its containers.
    /// </summary>
    [EmbeddedSkin("Button")]
    public partial class RadButton : RadWebControl, IButtonControl, IPostBackEventHandler
    {
        /// <summary>
        /// The two keys are compared by reference in the Events list and are shared by every
        /// instance, so each button keeps only the handlers that were actually attached.
        /// </summary>
        private static readonly object EventClick = new object();
        private static readonly object EventCommand = new object();

        /// <summary>
        /// Passing the Input tag makes the control's outer element an input, which is why Text is
        /// written as its value attribute and not as inner content.
        /// </summary>
        public RadButton()
            : base(HtmlTextWriterTag.Input)
        {
        }

        [DefaultValue("")]
        public virtual string Text
        {
            get { return GetViewStateValue("Text", string.Empty); }
            set { ViewState["Text"] = value; }
        }

        [DefaultValue("")]
        public string CommandName
        {
            get { return GetViewStateValue("CommandName", string.Empty); }
            set { ViewState["CommandName"] = value; }
        }

        [DefaultValue("")]
        public string CommandArgument
        {
            get { return GetViewStateValue("CommandArgument", string.Empty); }
            set { ViewState["CommandArgument"] = value; }
        }

        [DefaultValue(true)]
        public bool CausesValidation
        {
            // Unlike the string settings, this one falls back to true, so a button validates
            // unless it is turned off explicitly.
            get { return GetViewStateValue("CausesValidation", true); }
            set { ViewState["CausesValidation"] = value; }
        }

        [DefaultValue("")]
        public string ValidationGroup
        {
            get { return GetViewStateValue("ValidationGroup", string.Empty); }
            set { ViewState["ValidationGroup"] = value; }
        }

        [DefaultValue("")]
        public string PostBackUrl
        {
            get { return GetViewStateValue("PostBackUrl", string.Empty); }
            set { ViewState["PostBackUrl"] = value; }
        }

        public event EventHandler Click
        {
            add { Events.AddHandler(EventClick, value); }
            remove { Events.RemoveHandler(EventClick, value); }
        }

        public event CommandEventHandler Command
        {
            add { Events.AddHandler(EventCommand, value); }
            remove { Events.RemoveHandler(EventCommand, value); }
        }

        protected virtual void OnClick(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventClick];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnCommand(CommandEventArgs e)
        {
            CommandEventHandler handler = (CommandEventHandler)Events[EventCommand];
            if (handler != null)
            {
                handler(this, e);
            }
            // Command handlers run first, and then the same CommandEventArgs is bubbled to the
            // parent controls, so a containing list or grid sees CommandName and CommandArgument
            // after the button's own handlers.
            RaiseBubbleEvent(this, e);
        }

        /// <summary>
        /// The client function (its name, or a function expression) called with (sender, args) when
        /// the button is clicked, before it posts back.
        /// </summary>
        public string OnClientClicked
        {
            get { return (string)ViewState["OnClientClicked"] ?? string.Empty; }
            set { ViewState["OnClientClicked"] = value; }
        }

        /// <summary>
        /// Client script run when the button is clicked, before OnClientClicked and the postback
        /// (as System.Web's Button.OnClientClick: a "return false;" in it stops the postback).
        /// </summary>
        public string OnClientClick
        {
            get { return (string)ViewState["OnClientClick"] ?? string.Empty; }
            set { ViewState["OnClientClick"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ToggleType != ButtonToggleType.None)
            {
                // The toggle path returns early and skips everything written below, including
                // name, id, value, class, disabled and formaction.
                AddToggleAttributesToRender(writer);
                return;
            }
            if (NavigateUrl.Length > 0)
            {
                // A button with a NavigateUrl goes to it instead of posting back.
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                // JavaScriptStringEncode with true adds the surrounding quotes, and the trailing
                // "return false;" cancels the click's default action, so no postback follows the
                // navigation.
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "window.location.href=" + System.Web.HttpUtility.JavaScriptStringEncode(ResolveClientUrl(NavigateUrl), true) + ";return false;");
            }
            else
            {
                // Without AutoPostBack the button runs only its client script.
                writer.AddAttribute(HtmlTextWriterAttribute.Type, AutoPostBack ? "submit" : "button");
                string onClick = OnClientClick;
                if (OnClientClicked.Length > 0)
                {
                    // The OnClientClicked text is assigned to f, so it can be either a function
                    // name or a function expression; it is called with the button and an empty
                    // object only when it evaluates to a function. It runs after OnClientClick, so
                    // a "return false;" there stops it as well.
                    onClick += "var f=" + OnClientClicked + ";if(typeof f==='function'){f(this,{});}";
                }
                if (onClick.Length > 0)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, onClick);
                }
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            // With a runtime skin of "Skin1", EnableSplitButton set and CssClass "wide", the class
            // becomes "RadButton RadButton_Skin1 rbSplitButton wide".
            string css = "RadButton RadButton_" + RuntimeSkin + (EnableSplitButton ? " rbSplitButton" : string.Empty);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? css : css + " " + CssClass);
            AddImageAttributesToRender(writer);
            if (!IsEnabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
            if (PostBackUrl.Length > 0)
            {
                // formaction redirects the form submission to the resolved URL; it matters only
                // when the input was rendered as a submit button.
                writer.AddAttribute("formaction", ResolveClientUrl(PostBackUrl));
            }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            // The explicit interface member forwards to the protected virtual method so derived
            // buttons can override the postback handling.
            RaisePostBackEvent(eventArgument);
        }

        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            if (CausesValidation && Page != null)
            {
                // Validation runs only when a Page exists, and it runs before Click so that
                // handlers can read the group's result.
                Page.Validate(ValidationGroup);
            }
            OnClick(EventArgs.Empty);
            OnCommand(new CommandEventArgs(CommandName, CommandArgument));
        }
    }
}
