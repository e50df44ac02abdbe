/*
 * Shows a modal message box in ASP.NET Web Forms pages, either declared as a control or raised
 * from code through the static Show overloads. Every Show overload narrows to Show(text, caption,
 * info, id), which builds a MessageBox, renders it to a string and registers that HTML as a client
 * script block on the page. OnPreRender registers the client script include, a MessageBoxObject
 * constructor call with twelve positional arguments, hidden spans carrying the text and caption,
 * and a hidden "_result" field. On postback, Result and DefaultResult read that hidden field back
 * as a MessageBoxResult. MessageBoxInfo carries the optional settings into Show.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    /// <summary>
    /// Provides message box user interface.
    /// </summary>
    [ParseChildren(true, "Text")]
    [Themeable(true)]
    public class MessageBox : Control, INamingContainer
    {
        /// <summary>
        /// Page the box renders against; set by the constructors or the Page setter, or taken from
        /// HttpContext.Current.Handler when null. OnPreRender and Render do nothing while it stays
        /// null.
        /// </summary>
        private Page page;
        /// <summary>
        /// Default ID for boxes raised through Show. DefaultResult finds the posted result by the
        /// suffix this key plus "_result".
        /// </summary>
        private static string MessageBoxDefaultIdKey = "__MSGBOX_DEFAULT";

        /// <summary>
        /// Set at the end of OnPreRender. Render checks it so that a box rendered by hand (as Show
        /// does) still registers its scripts first.
        /// </summary>
        private bool isPreRenderCompleted;

        private Style buttonStyle;
        private Style bodyStyle;
        private string text;
        private bool encodeText;
        private string caption;
        private string stylesLocation;
        /// <summary>
        /// Show always copies info.Icon over this value, so the Error initializer only affects
        /// boxes declared in markup or built directly.
        /// </summary>
        private MessageBoxIcon icon = MessageBoxIcon.Error;
        private MessageBoxButtons buttons;
        private MessageBoxDefaultButton defaultButton;
        private string evaluateFunction;
        /// <summary>
        /// When set, this takes precedence over sourceControlId in OnPreRender.
        /// </summary>
        private Control sourceControl;
        private string sourceControlId;
        private string eventName;
        private string messageBoxIconImagesFolder;
        /// <summary>
        /// When true, OnPreRender registers a startup script that opens the box as soon as the page
        /// loads. Show always sets it.
        /// </summary>
        private bool showOnLoad;
        private Unit width;
        private Unit height;

        /// <summary>
        /// Creates the new instance of the message box.
        /// </summary>
        public MessageBox() : this(null)
        {
        }

        /// <summary>
        /// Creates the new instance of the message box.
        /// </summary>
        /// <param name="parent">Parent control.</param>
        public MessageBox(Control parent)
        {
            // Requires a non-null parent, because its Page is read right away. The parameterless
            // constructor passes a null literal, and overload resolution sends that to the more
            // specific private Page overload, not to this one.
            this.page = parent.Page;
        }

        private MessageBox(Page page)
        {
            // A null page falls back to the current handler, or stays null outside an HTTP
            // request.
            this.SetPage(page);
        }

        /// <summary>
        /// Shows the alert against default page.
        /// </summary>
        /// <param name="text"></param>
        public static void Show(string text)
        {
            MessageBox.Show(text, String.Empty);
        }

        /// <summary>
        /// Shows the alert against default page.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        public static void Show(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxIcon.None);
        }

        /// <summary>
        /// Shows the alert against default page.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="icon"></param>
        public static void Show(string text, string caption, MessageBoxIcon icon)
        {
            MessageBox.Show(text, caption, icon, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Shows the alert against default page.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="icon"></param>
        /// <param name="buttons"></param>
        public static void Show(string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            // The cast is needed because a bare null would match both the string
            // (evaluateFunction) overload and the Control (sourceControl) overload, which would
            // make the call ambiguous.
            MessageBox.Show(text, caption, icon, buttons, (Control)null);
        }

        /// <summary>
        /// Shows the alert against default page.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="icon"></param>
        /// <param name="buttons"></param>
        /// <param name="evaluateFunction"></param>
        public static void Show(string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons, string evaluateFunction)
        {
            MessageBox.Show(text, caption, icon, buttons, evaluateFunction, null);
        }

        /// <summary>
        /// Shows the alert against default page.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="icon"></param>
        /// <param name="buttons"></param>
        /// <param name="sourceControl"></param>
        public static void Show(string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons, Control sourceControl)
        {
            MessageBox.Show(text, caption, icon, buttons, null, sourceControl);
        }

        /// <summary>
        /// Shows the alert against default page.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="icon"></param>
        /// <param name="buttons"></param>
        /// <param name="evaluateFunction"></param>
        /// <param name="sourceControl"></param>
        public static void Show(string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons, string evaluateFunction, Control sourceControl)
        {
            // Info.Page is left null here, so the final overload resolves the page from the
            // current request.
            MessageBox.Show(text, caption, new MessageBoxInfo()
            {
                Icon = icon,
                Buttons = buttons,
                EvaluateFunction = evaluateFunction,
                SourceControl = sourceControl,
            });
        }

        /// <summary>
        /// Shows the alert against default page.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="icon"></param>
        /// <param name="buttons"></param>
        /// <param name="sourceControl"></param>
        /// <param name="eventName"></param>
        public static void Show(string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons, Control sourceControl, string eventName)
        {
            MessageBox.Show(text, caption, new MessageBoxInfo()
            {
                Icon = icon,
                Buttons = buttons,
                SourceControl = sourceControl,
                EventName = eventName,
            });
        }

        /// <summary>
        /// Shows the alert against default page.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="info"></param>
        public static void Show(string text, string caption, MessageBoxInfo info)
        {
            // Every box raised through the overloads without an id shares MessageBoxDefaultIdKey.
            // That is why DefaultResult can find their answer without a control reference.
            MessageBox.Show(text, caption, info, MessageBoxDefaultIdKey);
        }

        /// <summary>
        /// Shows the alert against default page.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="id"></param>
        public static void Show(string text, string caption, string id)
        {
            MessageBox.Show(text, caption, new MessageBoxInfo(), id);
        }

        /// <summary>
        /// Shows the alert against default page.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="info"></param>
        /// <param name="id"></param>
        public static void Show(string text, string caption, MessageBoxInfo info, string id)
        {
            // The info object is required. Every other field in it may be null or default.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            if (info.Page == null)
            {
                // Needs a live HttpContext. Outside a request, or when the handler is not a Page,
                // info.Page stays null and the later calls that go through mb.Page cannot work.
                info.Page = HttpContext.Current.Handler as Page;
            }
            MessageBox mb = new MessageBox(info.Page);
            mb.ID = id;
            mb.Text = text;
            // An empty caption argument leaves the box's caption unset, so a theme skin applied
            // below can still supply one.
            if (!String.IsNullOrEmpty(caption))
            {
                mb.Caption = caption;
            }
            mb.Icon = info.Icon;
            mb.Buttons = info.Buttons;
            mb.DefaultButton = info.DefaultButton;
            mb.SourceControl = info.SourceControl;
            mb.EventName = info.EventName;
            mb.EvaluateFunction = info.EvaluateFunction;
            // Forces the box to open on load; a box raised from code has no other trigger.
            mb.ShowOnLoad = true;

            // Rendering goes into an in-memory writer instead of the page output, so the markup
            // can be registered as a script block later.
            StringWriter writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            HtmlTextWriter textWriter = new HtmlTextWriter(writer);

            // The skin is applied after the argument values are set and before the info values are
            // set. A theme can therefore override the caption argument and the enum settings, but
            // info.Caption, the icon folder and the styles location set below win over the skin.
            mb.ApplyStyleSheetSkin(mb.Page);

            if (!String.IsNullOrEmpty(info.Caption))
            {
                mb.Caption = info.Caption;
            }
            // Always copied, even when null. The getters of these properties turn null into an
            // empty string.
            mb.MessageBoxIconImagesFolder = info.MessageBoxIconImagesFolder;
            mb.StylesLocation = info.StylesLocation;

            if (info.ButtonStyle != null)
            {
                // CopyFrom merges the info style into the lazily created ButtonStyle instead of
                // replacing the instance.
                mb.ButtonStyle.CopyFrom(info.ButtonStyle);
            }

            // Rendering calls OnPreRender through Render, because isPreRenderCompleted is still
            // false. This registers the box's startup scripts and hidden field on the page, and
            // then the HTML is written to the string.
            mb.RenderControl(textWriter);
            textWriter.Flush();
            textWriter.Close();

            // ClientScriptManager ignores a second block with the same type and key. So a second
            // Show with the same id in one request adds no new markup, and its ClientID-keyed
            // startup scripts are ignored as well.
            mb.Page.ClientScript.RegisterClientScriptBlock(mb.Page.GetType(), mb.ID, writer.ToString());
        }

        /// <summary>
        /// Gets the result of the user subjection of the message box in {onload} events.
        /// </summary>
        /// <remarks>The method returns the results of the messag box from the default page which is HttpContext.Current.Handler.</remarks>
        public static MessageBoxResult DefaultResult
        {
            // Static, so a caller can read the answer to a Show-raised box without holding a
            // control instance. Without a current Page handler, the result is NotSet.
            get
            {
                Page page = null;
                if (HttpContext.Current != null)
                {
                    page = HttpContext.Current.Handler as Page;
                }
                if (page != null)
                {
                    string[] keys = page.Request.Form.AllKeys;
                    foreach (string key in keys)
                    {
                        // A suffix match accepts any prefix before the default key. The first key
                        // that matches and parses to a defined value wins; a key that matches but
                        // does not parse lets the scan go on.
                        if (key.EndsWith(MessageBoxDefaultIdKey + "_result"))
                        {
                            int result;
                            // Only integers that name a defined MessageBoxResult member are
                            // accepted. An empty field, text, or an out-of-range number falls
                            // through.
                            if (Int32.TryParse(page.Request.Form[key], out result) && Enum.IsDefined(typeof(MessageBoxResult), result))
                            {
                                return (MessageBoxResult)result;
                            }
                        }
                    }
                }
                // Returns NotSet here, while the instance Result property returns None when
                // nothing is found.
                return MessageBoxResult.NotSet;
            }
        }

        /// <summary>
        /// Gets or sets Page object that encapsulates the messagebox control.
        /// </summary>
        public override Page Page
        {
            get
            {
                // Lazily falls back to the current handler, so the control works even when it is
                // created without a parent.
                if (page == null)
                {
                    page = HttpContext.Current.Handler as Page;
                }
                return page;
            }
            set
            {
                // Keeps the base Control's page and the private field used by OnPreRender and
                // Render in step.
                base.Page = value;
                page = value;
            }
        }

        /// <summary>
        /// Gets the result received from the used. 
        /// <para>Use this property to determine what the user chose in the message box during the postback and the result of this property to act it out.</para>
        /// </summary>
        public MessageBoxResult Result
        {
            get
            {
                int result;

                // Reads the hidden field that OnPreRender registers under ClientID plus "_result".
                // This only works if the ClientID matches the one used when the box was rendered.
                if (Int32.TryParse(Page.Request.Form[ClientID + "_result"], out result) && Enum.IsDefined(typeof(MessageBoxResult), result))
                {
                    return (MessageBoxResult)result;
                }

                return MessageBoxResult.None;
            }
        }

        /// <summary>
        /// Gets the style used for the message box to render.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        [MergableProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style ButtonStyle
        {
            get
            {
                // Created on first access, so markup persistence, skins and Show's CopyFrom all
                // write into the same instance.
                if (buttonStyle == null)
                {
                    buttonStyle = new Style();
                }
                return buttonStyle;
            }
        }

        /// <summary>
        /// Gets the style used for the message box to render.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        [MergableProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style BodyStyle
        {
            get
            {
                if (bodyStyle == null)
                {
                    bodyStyle = new Style();
                }
                return bodyStyle;
            }
        }

        /// <summary>
        /// Gets or sets text of the message box.
        /// </summary>
        public string Text
        {
            get
            {
                // Null reads as empty, so the rendering code can use the value without null
                // checks.
                if (this.text == null)
                {
                    return string.Empty;
                }
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }

        /// <summary>
        /// Indicates whether to encode html in the displayed text.
        /// </summary>
        public bool EncodeText
        {
            // When false, Text goes into the hidden span exactly as it is, markup included. The
            // caption is HTML-encoded either way.
            get
            {
                return this.encodeText;
            }
            set
            {
                this.encodeText = value;
            }
        }

        /// <summary>
        /// Gets or sets caption of the message box.
        /// </summary>
        public string Caption
        {
            get
            {
                if (this.caption == null)
                {
                    return string.Empty;
                }
                return this.caption;
            }
            set
            {
                this.caption = value;
            }
        }

        /// <summary>
        /// Gets or sets styles file location
        /// </summary>
        [UrlProperty]
        [System.ComponentModel.Editor("System.Web.UI.Design.UrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Bindable(true)]
        public string StylesLocation
        {
            get
            {
                if (this.stylesLocation == null)
                {
                    return string.Empty;
                }
                return this.stylesLocation;
            }
            set
            {
                this.stylesLocation = value;
            }
        }

        /// <summary>
        /// Gets or sets icon of the message box.
        /// </summary>
        public MessageBoxIcon Icon
        {
            get
            { 
                return this.icon; 
            }
            set
            {
                this.icon = value;
            }
        }

        /// <summary>
        /// Gets or sets buttons of the message box.
        /// </summary>
        public MessageBoxButtons Buttons
        {
            get
            {
                return this.buttons;
            }
            set
            {
                this.buttons = value;
            }
        }

        /// <summary>
        /// Gets or sets default button of the message box.
        /// </summary>
        public MessageBoxDefaultButton DefaultButton
        {
            get
            {
                return this.defaultButton;
            }
            set { this.defaultButton = value; }
        }

        /// <summary>
        /// Gets or sets an evaluation function called on close of the message box.
        /// <para>The function is called with 2 parameters: sender and result.</para>
        /// </summary>
        public string EvaluateFunction
        {
            get
            {
                // An empty name is still passed to the client script, as an empty JS string.
                if (this.evaluateFunction == null)
                {
                    return string.Empty;
                }
                return this.evaluateFunction;
            }
            set
            {
                this.evaluateFunction = value;
            }
        }

        /// <summary>
        /// Gets or sets a source control form or raised the postback event. The source control will be posted back on message box close.
        /// </summary>
        public Control SourceControl
        {
            get
            {
                return this.sourceControl;
            }
            set
            {
                this.sourceControl = value;
            }
        }

        /// <summary>
        /// Gets or sets a id of a source control form or raised the postback event. The source control will be posted back on message box close.
        /// </summary>
        public string SourceControlId
        {
            get
            {
                // Used only when SourceControl is null. OnPreRender resolves it with FindControl.
                return this.sourceControlId;
            }
            set
            {
                this.sourceControlId = value;
            }
        }

        /// <summary>
        /// Passed to the client script as the fourth constructor argument. Null is sent as an empty
        /// string.
        /// </summary>
        public string EventName
        {
            get
            {
                if (this.eventName == null)
                {
                    return string.Empty;
                }
                return this.eventName;
            }
            set
            {
                this.eventName = value;
            }
        }

        /// <summary>
        /// An app-relative folder for the icon images. When empty, OnPreRender sends a fixed URL
        /// literal in its place and registers built-in default icon URLs instead.
        /// </summary>
        public string MessageBoxIconImagesFolder
        {
            get
            {
                if (this.messageBoxIconImagesFolder == null)
                {
                    return string.Empty;
                }
                return this.messageBoxIconImagesFolder;
            }
            set
            {
                this.messageBoxIconImagesFolder = value;
            }
        }

        /// <summary>
        /// Indicates whether to show message box onload.
        /// </summary>
        public bool ShowOnLoad
        {
            get
            {
                return this.showOnLoad;
            }
            set
            {
                this.showOnLoad = value;
            }
        }

        /// <summary>
        /// Gets or sets a width of the message box.
        /// </summary>
        public Unit Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }

        /// <summary>
        /// Gets or sets a height of the message box.
        /// </summary>
        public Unit Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
            }
        }

        

        /// <summary>
        /// A null page with no current HTTP context leaves the field null. OnPreRender and Render
        /// then return without output.
        /// </summary>
        private void SetPage(Page page)
        {
            if (page == null)
            {
                if (HttpContext.Current != null)
                {
                    this.page = HttpContext.Current.Handler as Page;
                }
            }
            else
            {
                this.page = page;
            }
        }

        /// <summary>
        /// OnPreRender
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Without a page there is no ClientScriptManager, so nothing is registered and
            // isPreRenderCompleted stays false.
            if (page == null)
            {
                return;
            }

            ClientScriptManager clientScript = page.ClientScript;

            // The positions in this array are the argument order of the client-side
            // MessageBoxObject constructor, so reordering or resizing it breaks the script call.
            string[] args = new string[12];
            args[0] = JsUtil.EncloseJsValueString(ClientID);
            args[1] = JsUtil.EncloseJsValueString(GetWebResourceUrl("Window.htm"));

            // SourceControlID
            string sourceControlClientId = null;
            if (SourceControl != null)
            {
                sourceControlClientId = SourceControl.ClientID;
            }
            else if (!string.IsNullOrEmpty(SourceControlId))
            {
                // The lookup searches the naming container first, or the page when there is none.
                // An ID that is not found gives a JS null, the same as having no source control.
                Control sourceControl = (NamingContainer ?? page).FindControl(SourceControlId);
                if (sourceControl != null)
                {
                    sourceControlClientId = sourceControl.ClientID;
                }
            }
            args[2] = (sourceControlClientId == null) ? "null" : JsUtil.EncloseJsValueString(sourceControlClientId);

            // EventName
            args[3] = JsUtil.EncloseJsValueString(EventName);
            // EvaluateFunction
            args[4] = JsUtil.EncloseJsValueString(EvaluateFunction);
            // Icon
            args[5] = JsUtil.EnumToJsNumberString(Icon);
            // Buttons
            args[6] = JsUtil.EnumToJsNumberString(Buttons);
            // DefaultButton
            args[7] = JsUtil.EnumToJsNumberString(DefaultButton);
            // IconImageUrl
            string url = this.MessageBoxIconImagesFolder;
            // With no folder set, the code uses a fixed URL literal; otherwise the folder is
            // resolved relative to the page. The literal is compared just below to decide whether
            // the default icon function is needed.
            url = String.IsNullOrEmpty(url) ? "http://0.0.0.0" : page.ResolveClientUrl(url);
            args[8] = JsUtil.EncloseJsValueString(url);
            if (url == "http://0.0.0.0")
            {
                // Keyed by typeof(Page) and a fixed name, so it is registered only once per page
                // however many boxes use the default icons. The braces are doubled because the
                // script body is a String.Format template.
                clientScript.RegisterStartupScript(typeof(Page), "mbdefaultIcons",
                    String.Format(@"
function MessageBoxIconGetDefaultIconSrc(icon)
{{
    if (icon == MessageBoxIcon.None) {{ return null; }}
    if (icon == MessageBoxIcon.Error) {{ return ""{0}""; }}
    if (icon == MessageBoxIcon.Exclamation) {{ return ""{1}""; }}
    if (icon == MessageBoxIcon.Hand) {{ return ""{2}""; }}
    if (icon == MessageBoxIcon.Information) {{ return ""{3}""; }}
    if (icon == MessageBoxIcon.Question) {{ return ""{4}""; }}
    if (icon == MessageBoxIcon.Security) {{ return ""{5}""; }}
    if (icon == MessageBoxIcon.Stop) {{ return ""{6}""; }}
    if (icon == MessageBoxIcon.Warning) {{ return ""{7}""; }}
    return null;
}}
", 
    JsUtil.StringToJsValueString(GetWebResourceImageUrl("Error.gif")),
    JsUtil.StringToJsValueString(GetWebResourceImageUrl("Exclamation.gif")),
    JsUtil.StringToJsValueString(GetWebResourceImageUrl("Hand.gif")),
    JsUtil.StringToJsValueString(GetWebResourceImageUrl("Information.gif")),
    JsUtil.StringToJsValueString(GetWebResourceImageUrl("Question.gif")),
    JsUtil.StringToJsValueString(GetWebResourceImageUrl("Security.gif")),
    JsUtil.StringToJsValueString(GetWebResourceImageUrl("Stop.gif")),
    JsUtil.StringToJsValueString(GetWebResourceImageUrl("Warning.gif"))),
                    true);
            }

           

            // StylesLocation
            url = StylesLocation;
            // An empty styles location is passed as an empty string instead of being resolved.
            if (!String.IsNullOrEmpty(url))
            {
                url = page.ResolveClientUrl(url);
            }
            args[9] = JsUtil.EncloseJsValueString(url);
            // An unset Unit formats as an empty string, so the client receives an empty width or
            // height.
            args[10] = JsUtil.EncloseJsValueString(Width.ToString());
            args[11] = JsUtil.EncloseJsValueString(Height.ToString());
            
            // A single shared include for every box on the page, because of the fixed type and
            // key.
            clientScript.RegisterClientScriptInclude(typeof(Page), "mbscript", GetWebResourceUrl("ClientScript.js"));
            // Declares a global JS variable named ClientID plus "_object". Each box gets its own
            // key, so several boxes on one page each get their own object.
            clientScript.RegisterStartupScript(GetType(), "mbinit" + ClientID, "var " + ClientID + "_object = new MessageBoxObject(" + String.Join(",", args) + ");" , true);

            string message = EncodeText ? HttpUtility.HtmlEncode(Text) : Text;
       
            // The text and caption sit in hidden spans instead of being inlined into script
            // strings, so they need no JS escaping. The show-on-load script reads them back.
            clientScript.RegisterStartupScript(GetType(), 
                "mbdefaultinfo" + ClientID, 
                "<span style=\"display: none;\" id=\"" + ClientID + "_mbdefault_text" + "\">" + message + "</span>" +
                "<span style=\"display: none;\" id=\"" + ClientID + "_mbdefault_caption" + "\">" + HttpUtility.HtmlEncode(Caption) + "</span>");
            
            // setTimeout with a zero delay defers Show until the current script has run, which
            // happens after the object declaration registered above.
            if (ShowOnLoad)
            {
                clientScript.RegisterStartupScript(GetType(), 
                    "mbshowonloadrun" + ClientID, 
                    "window.setTimeout('" + ClientID + "_object.Show(document.getElementById(\"" + ClientID + "_mbdefault_text\").innerHTML, document.getElementById(\"" + ClientID + "_mbdefault_caption\").innerText);', 0);", 
                    true);
            }

            // Added for the posting back multiple control ON DIFFERENT EVENTS according to the message box result indicator
            clientScript.RegisterHiddenField(ClientID + "_result", String.Empty);
            
            // Only reached when a page was available, so Render repeats OnPreRender in any case
            // where registration did not complete.
            isPreRenderCompleted = true;
        }

        /// <summary>
        /// Performs the Render method.
        /// </summary>
        /// <param name="writer">Page HtmlTextWriter reference.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Mirrors the OnPreRender guard. Without a page, no markup is written at all.
            if (page == null)
            {
                return;
            }
            
            // Covers controls rendered outside the normal lifecycle, as in Show. In the normal
            // lifecycle the flag is already set and registration is not repeated.
            if (!isPreRenderCompleted)
            {
                this.OnPreRender(EventArgs.Empty);
            }

            string clientId = ClientID;

            // The outer wrapper is a hidden, absolutely positioned 1-by-1 pixel box with overflow
            // hidden, so the dialog markup takes no visible space in the page.
            writer.Write("<div style=\"top: 0px; left: 0px; width: 1px; height: 1px; position: absolute; overflow: hidden; visibility: hidden;\">");

            // The inner div's id is exactly ClientID, and the icon, text and buttons elements
            // below use ClientID with suffixes. That is the same value passed to the script object
            // as its first argument.
            writer.Write("<div style=\"" + BodyStyle.GetStyleAttributes(Page).Value + "\" id=\"" + clientId + "\">");

            writer.Write("<table cellpadding=\"0\" cellspacing=\"0\">");
            writer.Write("<tr>");
            writer.Write("<td valign=\"top\">");
            writer.Write("<table cellpadding=\"0\" cellspacing=\"0\" style=\"width: 100%;\">");
            writer.Write("<tr>");
            writer.Write("<td valign=\"top\" style=\"width: 47px;padding-top: 10px;text-align: center;\" id=\"" + clientId + "_iconholder\">");
            // The icon starts blank, and its text cell holds only a non-breaking space. The markup
            // carries no content of its own; the text and caption live in the hidden spans.
            writer.Write("<img id=\"" + clientId + "_icon\" src=\"about:blank\" />");
            writer.Write("</td>");
            writer.Write("<td>");

            writer.Write("<div style=\"padding: 5px 10px 5px 10px; overflow: auto;\" id=\"" + clientId + "_text\">");
            writer.Write("&#160;");
            writer.Write("</div>");

            writer.Write("</td>");
            writer.Write("</tr>");
            writer.Write("</table>");
            writer.Write("</td>");
            writer.Write("</tr>");
            writer.Write("<tr>");
            writer.Write("          <td style=\"padding: 7px 50px 7px 50px;text-align: center;text-align: center;\" align=\"center\"  id=\"" + clientId + "_buttonsholder\">");
            
            // Create button
            Button button = new Button() { ID = "button" };
            // A single template button with the fixed ID "button", styled by merging ButtonStyle.
            // It is rendered directly and never added to the Controls collection.
            button.MergeStyle(ButtonStyle);
            button.RenderControl(writer);

            writer.Write("</td>");
            writer.Write("</tr>");
            writer.Write("</table>");

            writer.Write("</div>");

            writer.Write("</div>");
        }

        private string GetWebResourceImageUrl(string resourceName)
        {
            return GetWebResourceUrl("Images." + resourceName);
        }

        private string GetWebResourceUrl(string resourceName)
        {
            // Uses the private page field, so it may only be called once a page is known;
            // OnPreRender and Render check this first. All resource names share the
            // embedded-resources prefix.
            return page.ClientScript.GetWebResourceUrl(typeof(MessageBox),
                "SelleZo.Sequence.Design.Web.UI.WebControls.EmbeddedResources.MessageBox." + resourceName);
        }

    }

    /// <summary>
    /// Wraps all information about message box when calling Show() methods.
    /// </summary>
    public class MessageBoxInfo
    {
        /// <summary>
        /// Left null unless the caller sets it. Show then resolves the page from the current
        /// request.
        /// </summary>
        private Page page;
        /// <summary>
        /// Overrides the caption argument of Show only when it is non-empty, because it is applied
        /// after the skin.
        /// </summary>
        private string caption;
        private string messageBoxIconImagesFolder;
        private string stylesLocation;
        /// <summary>
        /// Copied into the box's ButtonStyle by CopyFrom only when non-null.
        /// </summary>
        private Style buttonStyle;
        /// <summary>
        /// Each of these settings is copied by Show as it stands, so an unset field sends the
        /// enum's default value.
        /// </summary>
        private MessageBoxIcon icon;
        private MessageBoxButtons buttons;
        private MessageBoxDefaultButton defaultButton;
        private string evaluateFunction;
        private Control sourceControl;
        private string sourceControlId;
        private string eventName;

        /// <summary>
        /// Gets or sets the Page on which to show the message.
        /// </summary>
        public Page Page
        {
            get
            {
                return this.page;
            }
            set
            {
                this.page = value;
            }
        }

        /// <summary>
        /// Gets or sets the caption of the message box.
        /// </summary>
        public string Caption
        {
            get
            {
                return this.caption;
            }
            set
            {
                this.caption = value;
            }
        }

        public string MessageBoxIconImagesFolder
        {
            get { return this.messageBoxIconImagesFolder; }
            set { this.messageBoxIconImagesFolder = value; }
        }

        /// <summary>
        /// Gets or sets the styles location of the message box.
        /// </summary>
        public string StylesLocation
        {
            get
            {
                return this.stylesLocation;
            }
            set 
            {
                this.stylesLocation = value;
            }
        }

        /// <summary>
        /// Gets or sets the style of the messge box buttons.
        /// </summary>
        public Style ButtonStyle
        {
            get
            {
                return this.buttonStyle;
            }
            set 
            {
                this.buttonStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets icon of the message box.
        /// </summary>
        public MessageBoxIcon Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                this.icon = value;
            }
        }

        /// <summary>
        /// Gets or sets buttons of the message box.
        /// </summary>
        public MessageBoxButtons Buttons
        {
            get
            {
                return this.buttons;
            }
            set
            {
                this.buttons = value;
            }
        }

        /// <summary>
        /// Gets or sets default button of the message box.
        /// </summary>
        public MessageBoxDefaultButton DefaultButton
        {
            get
            {
                return this.defaultButton;
            }
            set
            {
                this.defaultButton = value;
            }
        }

        /// <summary>
        /// Gets or sets an evaluation function called on close of the message box.
        /// The function is called with two parameters: sender and result.
        /// </summary>
        public string EvaluateFunction
        {
            get
            {
                // Null reads as empty, matching MessageBox.EvaluateFunction.
                if (this.evaluateFunction == null)
                {
                    return string.Empty;
                }
                return this.evaluateFunction;
            }
            set
            {
                this.evaluateFunction = value;
            }
        }

        /// <summary>
        /// Gets or sets a source control form or raised the postback event. The source control will be posted back on message box close.
        /// </summary>
        public Control SourceControl
        {
            get
            {
                return this.sourceControl;
            }
            set
            {
                this.sourceControl = value;
            }
        }

        /// <summary>
        /// Gets or sets a id of a source control form or raised the postback event. The source control will be posted back on message box close.
        /// </summary>
        public string SourceControlId
        {
            get
            {
                return this.sourceControlId;
            }
            set
            {
                this.sourceControlId = value;
            }
        }

        public string EventName
        {
            get
            {
                if (this.eventName == null)
                {
                    return string.Empty;
                }
                return this.eventName;
            }
            set
            {
                this.eventName = value;
            }
        }
    }
}
