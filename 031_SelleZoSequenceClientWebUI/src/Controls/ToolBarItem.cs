/*
 * A toolbar button rendered as an anchor that behaves like a standard ASP.NET button. Its settings
 * live in view state, and rendering turns them into an href holding a postback script. The
 * postback returns through IPostBackEventHandler, where the event is validated, page validation
 * may run, and then Click is raised before Command, with Command also bubbled to parent controls.
 * Script from OnClientClick and any onclick attribute is merged into one handler. The contents are
 * an optional image followed by optional encoded text.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    public class ToolBarItem : WebControl, IButtonControl, IPostBackEventHandler
    {
        /// <summary>
        /// These are keys into the shared Events list, one distinct object per event, so the Click
        /// and Command handlers never collide.
        /// </summary>
        private static readonly object EventClick = new object();
        private static readonly object EventCommand = new object();

        /// <summary>
        /// Passing the anchor tag makes the base WebControl render the item as an a element.
        /// </summary>
        public ToolBarItem()
            : base(HtmlTextWriterTag.A)
        { }

        [Localizable(true), PersistenceMode(PersistenceMode.InnerDefaultProperty), Bindable(true), DefaultValue("")]
        public virtual string Text
        {
            // String properties fall back to an empty string when view state holds nothing, so
            // callers can test Length without a null check.
            get { return ViewState.Get<string>("Text") ?? string.Empty; }
            set { ViewState.Set<string>("Text", value); }
        }

        [DefaultValue(true), Themeable(false)]
        public virtual bool CausesValidation
        {
            // Unlike the other properties this one defaults to true, which is passed as the
            // fallback to the view state lookup.
            get { return ViewState.Get<bool>("CausesValidation", true); }
            set { ViewState.Set<bool>("CausesValidation", value); }
        }

        [DefaultValue(""), Themeable(false)]
        public virtual string CommandName
        {
            get { return ViewState.Get<string>("CommandName") ?? string.Empty; }
            set { ViewState.Set<string>("CommandName", value); }
        }

        [DefaultValue(""), Themeable(false), Bindable(true)]
        public virtual string CommandArgument
        {
            get { return ViewState.Get<string>("CommandArgument") ?? string.Empty; }
            set { ViewState.Set<string>("CommandArgument", value); }
        }

        [DefaultValue(""), Themeable(false)]
        public virtual string ValidationGroup
        {
            get { return ViewState.Get<string>("ValidationGroup") ?? string.Empty; }
            set { ViewState.Set<string>("ValidationGroup", value); }
        }

        [DefaultValue(""), Themeable(false), UrlProperty("*.aspx")]
        public virtual string PostBackUrl
        {
            get { return ViewState.Get<string>("PostBackUrl") ?? string.Empty; }
            set { ViewState.Set<string>("PostBackUrl", value); }
        }

        [DefaultValue(""), Themeable(false)]
        public virtual string OnClientClick
        {
            get { return ViewState.Get<string>("OnClientClick") ?? string.Empty; }
            set { ViewState.Set<string>("OnClientClick", value); }
        }

        [DefaultValue("")]
        public virtual string ImageUrl
        {
            get { return ViewState.Get<string>("ImageUrl") ?? string.Empty; }
            set { ViewState.Set<string>("ImageUrl", value); }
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
            var handler = Events[EventClick] as EventHandler;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnCommand(CommandEventArgs e)
        {
            CommandEventHandler handler = Events[EventCommand] as CommandEventHandler;

            if (handler != null)
            {
                handler(this, e);
            }
            // After local handlers run, the same arguments are bubbled so a containing control can
            // handle the command.
            RaiseBubbleEvent(this, e);
        }

        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            // Event validation only runs when there is a page, and it checks that this UniqueID
            // registered the postback while rendering.
            if (Page != null)
            {
                Page.ClientScript.ValidateEvent(UniqueID, eventArgument);
            }
            if (this.CausesValidation)
            {
                Page.Validate(ValidationGroup);
            }

            // Click is raised before Command, and both are raised whatever the validation result
            // was.
            OnClick(EventArgs.Empty);
            OnCommand(new CommandEventArgs(CommandName, CommandArgument));
        }

        protected virtual PostBackOptions GetPostBackOptions()
        {
            // RequiresJavaScriptProtocol makes the reference usable directly as an href.
            PostBackOptions options = new PostBackOptions(this, string.Empty)
            {
                RequiresJavaScriptProtocol = true,
            };

            var targetUrl = PostBackUrl;
            if (targetUrl.Length > 0)
            {
                // A non-empty PostBackUrl makes this a cross-page post: the URL is resolved
                // against the control and path-encoded before it becomes the form action.
                options.ActionUrl = HttpUtility.UrlPathEncode(this.ResolveClientUrl(targetUrl));
            }

            // Client validation is requested only when the group has at least one validator.
            if (this.CausesValidation && Page.GetValidators(ValidationGroup).Count != 0)
            {
                options.PerformValidation = true;
                options.ValidationGroup = ValidationGroup;
            }

            return options;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (Page != null)
            {
                // This throws unless the item is inside a server form, because its href posts that
                // form.
                Page.VerifyRenderingInServerForm(this);
            }

            var onClientClick = this.OnClientClick;
            if (HasAttributes)
            {
                // An onclick attribute is appended after OnClientClick with a semicolon between
                // them; for example, "a()" and "b()" give "a();b()".
                var onclickAttribute = Attributes["onclick"];

                if (onclickAttribute != null)
                {
                    if (onclickAttribute.Length > 0)
                    {
                        if (!onClientClick.EndsWith(";"))
                        {
                            onClientClick += ";";
                        }
                        onClientClick += onclickAttribute;
                    }

                    // The attribute is removed so the base does not write a second onclick, and an
                    // empty attribute is dropped without being appended.
                    Attributes.Remove("onclick");
                }
            }
            if (onClientClick.Length > 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, onClientClick);
            }

            bool enabled = this.IsEnabled;

            // If Enabled is true but IsEnabled is false, an ancestor has disabled the item, so the
            // disabled attribute is written here.
            if (Enabled && !enabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }

            base.AddAttributesToRender(writer);

            // A disabled item gets no href, so clicking it cannot post back.
            if (enabled && Page != null)
            {
                var options = GetPostBackOptions();
                string eventReference = null;

                if (options != null)
                {
                    // Passing true registers the reference for the event validation that
                    // RaisePostBackEvent checks.
                    eventReference = Page.ClientScript.GetPostBackEventReference(options, true);
                }

                if (string.IsNullOrEmpty(eventReference))
                {
                    eventReference = "javascript:void(0)";
                }

                writer.AddAttribute(HtmlTextWriterAttribute.Href, eventReference);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            var imageUrl = this.ImageUrl;
            if (imageUrl.Length > 0)
            {
                // The image comes before the text span, and each part is left out when empty.
                imageUrl = ResolveClientUrl(imageUrl);

                writer.AddAttribute(HtmlTextWriterAttribute.Src, imageUrl);
                // ToolTip is reused as the alt text of the image.
                writer.AddAttribute(HtmlTextWriterAttribute.Alt, this.ToolTip);
                // The border is zeroed both as an attribute and as a style.
                writer.AddAttribute(HtmlTextWriterAttribute.Border, "0", false);
                writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px");

                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
            }

            var text = this.Text;
            if (text.Length > 0)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                // The text is HTML-encoded, so any markup in Text is shown literally.
                writer.WriteEncodedText(text);
                writer.RenderEndTag();
            }
        }

        /// <summary>
        /// This explicit entry point forwards to the protected virtual method so subclasses can
        /// override postback handling.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            RaisePostBackEvent(eventArgument);
        }
    }
}
