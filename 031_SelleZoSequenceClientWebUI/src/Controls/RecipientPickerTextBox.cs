/*
 * Renders a labelled, read-only text box with a button that opens a recipient picker in a pop-up
 * window, and carries the chosen recipients between the server and the browser. During the first
 * PreRender, recipients given on the server are serialized to JSON into a hidden field, and their
 * names are joined into the text box. The picker page gets the client IDs of both fields in its
 * URL so client script can write the selection back into them. On postback, the Recipients getter
 * rebuilds the list from the hidden field's posted value. View state flags stop the one-time setup
 * from repeating, and a required-field validator is added once when Required is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.Script.Serialization;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Client.Web.UI.Commands;
using SelleZo.Sequence.Client.Web.Engine.Security;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{

    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    public partial class RecipientPickerTextBox : Panel, INamingContainer
    {
        private bool inModal;

        #region Inner controls

        private TextBox recipientsTextBox;
        private RequiredFieldValidator recipientsRequired;
        private ImageButton openButton;
        private HiddenField recipientsHidden;
        private Label label;
        private HtmlGenericControl labelDiv;
        private HtmlGenericControl inputDiv;

        #endregion

        public string RecipientPickerUrl { get; set; }

        #region Properties

        private IList<Recipient> recipients;
        /// <summary>
        /// The getter deserializes the hidden field on every call, so it returns what the browser
        /// posted (or what the first PreRender wrote), not the list given to the setter. A set list
        /// reaches the hidden field only if it is assigned before the first PreRender, because
        /// later renders skip serialization.
        /// </summary>
        public IList<Recipient> Recipients
        {
            get
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                serializer.RegisterConverters(new[] { new RecipientListJavaScriptConverter() });
                return serializer.Deserialize<IList<Recipient>>(recipientsHidden.Value);
            }
            set
            {
                recipients = value;
            }
        }

        public string ImageUrl
        {
            get
            {
                return openButton.ImageUrl;
            }
            set
            {
                openButton.ImageUrl = value;
            }
        }

        public string ImageTooltip
        {
            get
            {
                return openButton.ToolTip;
            }
            set
            {
                openButton.ToolTip = value;
            }
        }

        public string ImageCssClass
        {
            get
            {
                return openButton.CssClass;
            }
            set
            {
                openButton.CssClass = value;
            }
        }

        public Unit TextBoxWidth
        {
            get
            {
                return this.recipientsTextBox.Width;
            }
            set
            {
                this.recipientsTextBox.Width = value;
            }
        }

        /// <summary>
        /// Only Load and PreRender read this, through SetupValidation, so setting it to true after
        /// both have run adds no validator for that request.
        /// </summary>
        public bool Required
        {
            get
            {
                return ViewState.Get<bool>("required", false);
            }
            set
            {
                ViewState.Set<bool>("required", value);
            }
        }

        public string RequiredErrorMessage
        {
            get
            {
                return ViewState.Get<string>("requiredMessage", string.Empty);
            }
            set
            {
                ViewState.Set<string>("requiredMessage", value);
            }
        }

        public string RequiredValidationGroup
        {
            get
            {
                return ViewState.Get<string>("requiredGroup", string.Empty);
            }
            set
            {
                ViewState.Set<string>("requiredGroup", value);
            }
        }

        public bool InModal 
        {
            get
            {
                return ViewState.Get<bool>("inModal");
            }

            set
            {
                ViewState.Set<bool>("inModal", value);
            }
        }
        
        public WebDialogWindowOptions PickerDialogOptions { get; set; }

        public string Text
        {
            get
            {
                return label.Text;
            }
            set
            {
                label.Text = value;
            }
        }

        public TextBoxMode TextBoxMode
        {
            get
            {
                return this.recipientsTextBox.TextMode;
            }
            set
            {
                this.recipientsTextBox.TextMode = value;
            }
        }

        /// <summary>
        /// When true, every render after the first clears the hidden field and the text box, so the
        /// browser starts each postback with no selection; the first render is not affected.
        /// </summary>
        public bool ResetRecipientsOnPostback
        {
            get
            {
                return ViewState.Get<bool>("resetRecipientsOnPostback", false);
            }
            set
            {
                ViewState.Set<bool>("resetRecipientsOnPostback", value);
            }
        }

        /// <summary>
        /// Set during the first PreRender and kept in view state, so the setup branch in
        /// OnPreRender runs for the first request and not again on its postbacks.
        /// </summary>
        private bool Initialized
        {
            get
            {                
                return ViewState.Get<bool>("initialized", false);
            }
            set
            { 
                ViewState.Set<bool>("initialized", value);
            }
        }

        #endregion

        /// <summary>
        /// Child controls are built here, before any property is assigned, because ImageUrl,
        /// ImageTooltip, ImageCssClass, TextBoxWidth, Text and TextBoxMode read and write the inner
        /// controls directly and would hit null references otherwise.
        /// </summary>
        public RecipientPickerTextBox()
        {
            EnsureChildControls();
            
            this.inModal = !string.IsNullOrEmpty(this.Context.Request.QueryString["inModal"]);
        }

        #region Methods

        /// <summary>
        /// The hidden field sits outside both divs, so it adds nothing to the layout, while the
        /// text box and the open button share the input div. Right-to-left cultures get an rtl
        /// direction style and their own CSS class on the 750 by 600 pixel picker window.
        /// </summary>
        protected override void CreateChildControls()
        {
            labelDiv = new HtmlGenericControl("div");
            this.Controls.Add(labelDiv);
            label = new Label();
            label.CssClass = "weLabel weRecipientTextBoxLabel";
            label.ID = "TextLabel";
            label.Text = Text;
            labelDiv.Controls.Add(label);

            inputDiv = new HtmlGenericControl("div");
            this.Controls.Add(inputDiv);
            recipientsTextBox = new TextBox();
            // Read-only through the attribute, not the ReadOnly property, so the names the picker
            // writes on the client are posted back and the required check sees them.
            recipientsTextBox.Attributes["readonly"] = "readonly";
            recipientsTextBox.ID = "RecipientTextBox";
            recipientsTextBox.CssClass = "weRecipientTextBox";
            inputDiv.Controls.Add(recipientsTextBox);

            recipientsHidden = new HiddenField();
            recipientsHidden.ID = "recipientHidden";
            this.Controls.Add(recipientsHidden);

            openButton = new ImageButton();
            openButton.ID = "OpenButton";
            openButton.CssClass = "weRecipientTextBox-openButton";
            inputDiv.Controls.Add(openButton);

            this.windowManager = new Rad.Web.UI.RadWindowManager();
            windowManager.Skin = "Office2007";
            windowManager.ReloadOnShow = true;
            this.Controls.Add(windowManager);

            this.recipientsWindow = new ModalWindow8();
            recipientsWindow.ShowContentDuringLoad = false;
            recipientsWindow.ReloadOnShow = true;
            recipientsWindow.ID = "ChooseRecipients";
            recipientsWindow.Title = "Choose Recipients";
            recipientsWindow.OnClientClose = "OnClientClose";

            if (GlobalizationInfo.Current.IsRightToLeft)
            {
                recipientsWindow.Style.Add("direction", "rtl");
                recipientsWindow.CssClass = "weRecipientTextBoxWindowRtl";
            }

            recipientsWindow.Width = Unit.Pixel(750);
            recipientsWindow.Height = Unit.Pixel(600);

            windowManager.Windows.Add(recipientsWindow);
        }        

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // PreRender calls this again, and the null check inside keeps it to one validator.
            // Calling it at Load means the validator already exists when a postback is validated.
            this.SetupValidation();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // On the first render this pushes any server-set recipients into the hidden field and
            // the text box, gives the button a default image, wires the button to open the picker,
            // and hides an empty label.
            if (!Initialized)
            {
                this.Initialized = true;
                if (this.recipients != null && this.recipients.Count > 0)
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    serializer.RegisterConverters(new[] { new RecipientListJavaScriptConverter() });
                    // Example: recipients named A and B give the text box "A,B", and the hidden
                    // field gets their JSON array as written through
                    // RecipientListJavaScriptConverter.
                    recipientsHidden.Value = serializer.Serialize(this.recipients.ToList());
                    recipientsTextBox.Text = string.Join(",", recipients.Select(r => r.Name).ToArray());
                }
                
                if (string.IsNullOrEmpty(this.ImageUrl))
                {
                    this.ImageUrl = PathUtil.ThemePath + "WorkflowExplorer/Images/goToList.png";
                }
                string url = this.CreateNavigateUrl();
                // Inside a dialog, the button runs script that opens the picker through the
                // enclosing window's manager. Otherwise the picker window opens when the button,
                // found by its client ID, is clicked.
                if (this.InModal)
                {
                    openButton.OnClientClick = this.GenerateWindowOpenerJs(url);
                }
                else
                {
                    recipientsWindow.OpenerElementID = openButton.ClientID;
                    recipientsWindow.NavigateUrl = url;
                }

                if (string.IsNullOrEmpty(Text))
                {
                    // Hides the whole label div, not just the label, when no caption is set.
                    label.Parent.Visible = false;
                }

                if (this.recipientsTextBox.TextMode == TextBoxMode.MultiLine)
                {
                    recipientsTextBox.Rows = 4;
                }
            }
            else if (this.ResetRecipientsOnPostback)
            {
                recipientsHidden.Value = string.Empty;
                recipientsTextBox.Text = string.Empty;
            }

            this.SetupValidation();

            // The script resource is registered on every render. The two blocks are keyed by each
            // field's client ID and expose those IDs as the global variables selectionCtl and
            // recipientHidden.
            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "SelleZo.Sequence.Client.Web.UI.Script.RecipientPickerTextBox.js");
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), this.recipientsTextBox.ClientID, string.Format("var selectionCtl = '{0}';", recipientsTextBox.ClientID), true);
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), this.recipientsHidden.ClientID, string.Format("var recipientHidden = '{0}';", recipientsHidden.ClientID), true);

            // The same client IDs are also put on the picker window as attributes.
            recipientsWindow.Attributes["selectionCtl"] = recipientsTextBox.ClientID;
            recipientsWindow.Attributes["recipientHidden"] = recipientsHidden.ClientID;
            // Replaces any CssClass assigned to the control itself.
            this.CssClass = "recipientSelection";

            base.OnPreRender(e);
        }

        /// <summary>
        /// RecipientPickerUrl must be set, because Contains is called on it. Example:
        /// "Picker.aspx?m=1" becomes "Picker.aspx?m=1&amp;recipientCtl=…", while "Picker.aspx" gets
        /// "?recipientCtl=…". The hidden field's client ID is sent twice, as recipientCtl and as
        /// hiddenName, followed by the text box ID and the culture and UI culture names, such as
        /// en-US.
        /// </summary>
        private string CreateNavigateUrl()
        {
            return this.RecipientPickerUrl + (this.RecipientPickerUrl.Contains("?") ? "&" : "?") +
                "recipientCtl=" + this.recipientsHidden.ClientID +
                string.Format("&hiddenName={0}&textBoxName={1}&culture={2}&uiculture={3}",
                    recipientsHidden.ClientID,
                    recipientsTextBox.ClientID,
                    GlobalizationInfo.Current.Culture.Name,
                    GlobalizationInfo.Current.UICulture.Name);
        }

        /// <summary>
        /// Used only when InModal is true, so PickerDialogOptions must be set in that case. The
        /// script reads the current window's manager and name and appends parentWindowName to the
        /// URL. It then opens the picker from a zero-delay setTimeout as an active modal window
        /// sized from the options, and the trailing return false keeps the ImageButton from posting
        /// back.
        /// </summary>
        private string GenerateWindowOpenerJs(string navigateUrl)
        {
            StringBuilder builder = new StringBuilder();

            // Close and Move are always allowed; Resize is joined on with + only when the options
            // allow resizing, which builds a client-side sum of flags.
            string behaviors = "SelleZo.Rad.Web.UI.WindowBehaviors.Close+SelleZo.Rad.Web.UI.WindowBehaviors.Move";

            if (this.PickerDialogOptions.Resizable)
            {
                behaviors += "+SelleZo.Rad.Web.UI.WindowBehaviors.Resize";
            }

            builder.Append(
                "var oManager = GetRadWindow().get_windowManager();" +
                "var currentWindow = GetRadWindow().get_name();");
            builder.AppendFormat("var url = '{0}&parentWindowName=' + currentWindow;\n", navigateUrl);
            
            builder.Append(
                "setTimeout(function() {" +
                "var secondWnd = oManager.open(url);");

            builder.AppendFormat(
                            "secondWnd.setSize({0},{1});", 
                            this.PickerDialogOptions.Width.Value.ToString(), 
                            this.PickerDialogOptions.Height.Value.ToString());
            
            builder.Append(
                "secondWnd.setActive(true); secondWnd.set_modal(true);");
            
            builder.AppendFormat(
                "secondWnd.set_behaviors({0});",
                    behaviors);
            
            // ShowStatusBar becomes the JavaScript literal true or false by lowercasing "True" or
            // "False".
            builder.AppendFormat(
                "secondWnd.set_visibleStatusbar({0});", 
                    this.PickerDialogOptions.ShowStatusBar.ToString().ToLower());
            
            builder.Append("}, 0); return false;");

            return builder.ToString();
        }

        /// <summary>
        /// Adds at most one validator per control instance, pointed at the text box by its ID
        /// within this naming container. Display None keeps the message out of the inline layout,
        /// so it appears only through a validation summary.
        /// </summary>
        private void SetupValidation()
        {
            if (this.Required && recipientsRequired == null)
            {
                recipientsRequired = new RequiredFieldValidator();
                recipientsRequired.ControlToValidate = this.recipientsTextBox.ID;
                recipientsRequired.ErrorMessage = this.RequiredErrorMessage;
                recipientsRequired.Display = ValidatorDisplay.None;
                recipientsRequired.ValidationGroup = this.RequiredValidationGroup;
                this.Controls.Add(recipientsRequired);
            }
        }

        #endregion
    }
}
