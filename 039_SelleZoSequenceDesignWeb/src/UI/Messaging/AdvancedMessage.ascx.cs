/*
 * Provides the advanced settings panel of the message designer, which loads hyperlink, sender
 * mode, custom sender, header and localization values from Message, shows them, and writes them
 * back to an Activity in SaveTo. OnPreRender fills the sender list and copies message data into
 * the controls once, guarded by Initialized, and then sets visibility, enabled state and the
 * client wizard scripts on every render. Headers are held in ViewState through HeaderCollection.
 * The header wizard dialog gets that list, its client callback writes a Base64 result into
 * hedaerValueHidden and clicks refreshHeaderButton, and the postback lets
 * OnRefreshHeaderButtonClick replace the list. ValidateLocalizationAndCalculation runs on render,
 * on localization change and before saving, so an invalid localization choice is never saved.
 */
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    public partial class AdvancedMessage : MessageDesignerView
    {
        /// <summary>
        /// Reads go through EnsureHeaders first, so the first access seeds the list from
        /// Message.Headers and later reads come from ViewState.
        /// </summary>
        protected List<MessageHeader> HeaderCollection
        {
            get
            {
                EnsureHeaders();
                return ViewState.Get<List<MessageHeader>>("HeaderCollection");
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The header dialog callback script uses hedaerValueHidden and refreshHeaderButton by
            // these names.
            this.RegisterControlOnClient(this.refreshHeaderButton);
            this.RegisterControlOnClient(this.hedaerValueHidden);
            this.RegisterControlOnClient(this.headerMessageButton);

            // This runs on every render, before the first-time initialization below.
            ValidateLocalizationAndCalculation();

            if (!Initialized)
            {
                FillSenderMode();
                SetAdvancedMessageData();
                Initialized = true;
            }

            // List values are the enum's byte value as a decimal string, so the comparison is made
            // against the Custom member converted the same way; any other selection hides both
            // sender cells.
            string senderMode = cmbSenderMode.SelectedValue;
            if (senderMode != ((byte)MessageSenderMode.Custom).ToString())
            {
                tdSender.Style[HtmlTextWriterStyle.Display] = "none";
                tdCustomSender.Style[HtmlTextWriterStyle.Display] = "none";
            }
            else
            {
                tdSender.Style.Remove(HtmlTextWriterStyle.Display);
                tdCustomSender.Style.Remove(HtmlTextWriterStyle.Display);

                // Remove style for IE
                tdSender.Style.Remove("display");
                tdCustomSender.Style.Remove("display");
            }

            // The header button stays disabled while headers are switched off, and this is checked
            // again on every render.
            if (!headerMessageCheckBox.Checked)
            {
                headerMessageButton.Attributes.Add("disabled", "true");
            }
            else
            {
                headerMessageButton.Attributes.Remove("disabled");
            }

            // Don't show hyperlink for rollback messages
            hyperLinkLabelRow.Visible = hyperLinkRow.Visible = !IsRollBackMessage;

            RegisterMessageWizards();

            ScriptManager.RegisterClientScriptInclude(this, this.GetType(), "AdvancedMessage", UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Messaging/AdvancedMessage.js"));
        }

        /// <summary>
        /// Refres the headers in the current collection.
        /// </summary>
        protected void OnRefreshHeaderButtonClick(object sender, EventArgs e)
        {
            // An empty value means the dialog was cancelled or returned -1, and the current
            // headers are kept.
            if (hedaerValueHidden.Value != string.Empty)
            {
                var serializedObject = Convert.FromBase64String(hedaerValueHidden.Value);
                var list = DeserializeListObject<MessageHeader>(serializedObject);

                // If deserialization gives no list, the existing headers stay as they are instead
                // of being cleared.
                if (list != null)
                {
                    HeaderCollection.Clear();
                    HeaderCollection.AddRange(list);
                }
            }
        }

        /// <summary>
        /// Validate the content of the custom sender from the textbox.
        /// </summary>
        protected void OnCustomSenderValidate(Object source, ServerValidateEventArgs args)
        {
            // A custom sender is required only in Custom mode, and text that is only whitespace
            // fails because it is trimmed first; in every other mode this validator always passes.
            string senderMode = cmbSenderMode.SelectedValue;
            if (senderMode == ((byte)MessageSenderMode.Custom).ToString())
            {
                args.IsValid = txtCustomSender.Text.Trim().Length != 0;
            }
            else
            {
                args.IsValid = true;
            }
        }

        /// <summary>
        /// Runs once from OnPreRender, after FillSenderMode, so TrySetSelectedValue can find the
        /// sender item.
        /// </summary>
        private void SetAdvancedMessageData()
        {
            if (Message != null)
            {
                // A null Hyperlink or Sender becomes an empty string expression, so the text box
                // shows empty text.
                hyperlinkTextBox.Text = (Message.Hyperlink ?? (SqExpression)string.Empty).ToString();
                cmbSenderMode.TrySetSelectedValue(((byte)Message.SenderMode).ToString());
                txtCustomSender.Text = (Message.Sender ?? (SqExpression)string.Empty).ToString();
                headerMessageCheckBox.Checked = Message.EnableHeaders;
                cmbLocalizationMode.TrySetSelectedValue(MessageEditor.LocalizationMode);

                // For a rollback message that uses a template, localization is forced to
                // Inherited, and the list can be changed only when the message is calculated once.
                if (IsRollBackMessage && MessageEditor.UseTemplate)
                {
                    cmbLocalizationMode.Enabled = Message.IsCalculatedOnce;
                    cmbLocalizationMode.TrySetSelectedValue(((byte)MessageLocalizationMode.Inherited).ToString());
                }
            }
        }

        private void FillSenderMode()
        {
            cmbSenderMode.Items.Add(new ListItem("Activity Instance Creator", ((byte)MessageSenderMode.ActivityInstanceCreator).ToString()));
            cmbSenderMode.Items.Add(new ListItem("Custom", ((byte)MessageSenderMode.Custom).ToString()));
            cmbSenderMode.Items.Add(new ListItem("System Default", ((byte)MessageSenderMode.SystemDefault).ToString()));
            cmbSenderMode.Items.Add(new ListItem("Workflow Instance Creator", ((byte)MessageSenderMode.WorkflowInstanceCreator).ToString()));
            cmbSenderMode.Items.Add(new ListItem("Workflow Instance Owner", ((byte)MessageSenderMode.WorkflowInstanceOwner).ToString()));
        }

        /// <summary>
        /// Client click handlers are attached only when a Message exists. The hyperlink wizard is
        /// tied to amUpdatePanel, while the sender wizard is tied to the control itself and checks
        /// an Int32 object expression when it closes.
        /// </summary>
        private void RegisterMessageWizards()
        {
            if (Message != null)
            {
                var hyperlinkWizardOptions = new WorkflowExpressionWizardOptions(this.amUpdatePanel, Activity.Workflow, Activity);
                hyperlinkWizardOptions.PageTitle = "Message Activity Wizard";
                hyperlinkWizardOptions.WizardTitle = "Customize Message Hyperlink";
                hyperlinkWizardOptions.ClientValueControl = hyperlinkTextBox.ClientID;
                hyperlinkWizardOptions.ExpressionFormat = SqExpressionFormat.String;

                hyperlinkExpressionButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(hyperlinkWizardOptions);

                var headerOptions = new ShowModalDialogOptions(this.amUpdatePanel);
                headerOptions.CancelPostBack = true;

                // The wizard page gets the workflow and activity ids in its query string and the
                // current HeaderCollection as its dialog object.
                headerOptions.Url = string.Format("~/Web/UI/Messaging/MessageHeaderWizard.aspx?workflowId={0}&activityId={1}", Activity.Workflow.Id, Activity.Id);
                headerOptions.Object = HeaderCollection;
                headerOptions.CancelPostBack = true;
                headerOptions.Width = Unit.Pixel(500);
                headerOptions.Height = Unit.Pixel(400);

                // An undefined result or -1 clears the hidden field and returns without a
                // postback. Any other result is stored and causes the refresh postback.
                headerOptions.ClientCallback = @"
                        function(args)
                        {
                            if(args == undefined ||  args == -1) 
                            { 
                                hedaerValueHidden.value = ''; 
                                return; 
                            } 
                            hedaerValueHidden.value = args; 
                            refreshHeaderButton.click();  
                        }";

                headerMessageButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(headerOptions);

                var senderOptions = new WorkflowExpressionWizardOptions(this, Activity.Workflow, Activity);
                senderOptions.PageTitle = "Message Activity Wizard";
                senderOptions.WizardTitle = "Customize Message Sender";
                senderOptions.ExpressionFormat = SqExpressionFormat.Object;
                senderOptions.ClientValueControl = txtCustomSender.ClientID;
                senderOptions.ValidateEmptyExpression = false;
                senderOptions.ExpressionType = TypeCode.Int32;
                senderOptions.ValidateOnClose = true;

                btnCustomSender.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(senderOptions);
            }
        }

        /// <summary>
        /// Seeding assumes Message is not null, because Message.Headers is read without a check.
        /// </summary>
        private void EnsureHeaders()
        {
            if (ViewState["HeaderCollection"] == null)
            {
                var headers = Message.Headers.ToList();
                ViewState.Set("HeaderCollection", headers);
            }
        }

        #region IMessageEditor Members

        /// <summary>
        /// Does nothing until the panel has been initialized, so values are never taken from
        /// controls that were never filled.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            if (Initialized)
            {
                Message message = GetMessage(workflowElement);

                message.Hyperlink = SqExpression.String(hyperlinkTextBox.Text);
                message.EnableHeaders = headerMessageCheckBox.Checked;

                // Headers are always cleared and refilled only when the checkbox is checked.
                // Unchecking it drops the headers from the message, but HeaderCollection in
                // ViewState still holds them.
                message.Headers.Clear();
                if (headerMessageCheckBox.Checked)
                {
                    HeaderCollection.ForEach(header => message.Headers.Add(header));
                }

                // Enum.Parse accepts the numeric string stored in the list, for example "1"
                // becomes the member whose value is 1.
                message.SenderMode = (MessageSenderMode)Enum.Parse(typeof(MessageSenderMode), cmbSenderMode.SelectedValue);
                // Sender text is kept only in Custom mode; in any other mode it is replaced by an
                // empty expression.
                message.Sender = message.SenderMode == MessageSenderMode.Custom ? SqExpression.Object(txtCustomSender.Text) : SqExpression.Empty;

                // First perform validation so even if user calls this method for an unvalidated valid inputs then correct data will be saved
                ValidateLocalizationAndCalculation();

                message.LocalizationMode = (MessageLocalizationMode)Enum.Parse(typeof(MessageLocalizationMode), cmbLocalizationMode.SelectedValue);
            }
        }

        protected void OncmbLocalizationModeSelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateLocalizationAndCalculation();
        }

        /// <summary>
        /// Applies only when IsCalculatedPerRecipient is false; null or true leaves the selection
        /// unchanged. In that case a selection at index 2 is moved to index 1.
        /// </summary>
        private void ValidateLocalizationAndCalculation()
        {
            bool? isCalculatedPerRecipient = MessageEditor.IsCalculatedPerRecipient;

            // If message is calculated once, then only Template or FirstCalculation can be used for localization since at first culture will need to be determined by localization 
            if (isCalculatedPerRecipient == false && cmbLocalizationMode.SelectedIndex == 2)
            {
                cmbLocalizationMode.ClearSelection();
                cmbLocalizationMode.SelectedIndex = 1;
            }
        }

        #endregion
    }
}
