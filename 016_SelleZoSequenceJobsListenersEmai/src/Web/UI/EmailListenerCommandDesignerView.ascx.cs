/*
 * Edits an email listener job definition in a web form. On first load it copies the command's
 * settings into the controls, and SaveTo writes them back, normalizing the fields the chosen
 * protocol does not use. The protocol dropdown's value decides which panels are visible and,
 * through OnSSLChanged, sets a default port. The test button builds an account service from the
 * current form values, through the factory that the host component published, and checks the
 * connection and both folders. Protocol strings compared here must match EmailProtocol member
 * names, because SaveTo parses the same value with Enum.Parse.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Jobs.Design.Services;
using SelleZo.Sequence.Jobs.Design.Web;
using SelleZo.Sequence.Jobs.Listeners.Email.Design.Services;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Web.UI
{
    public class EmailListenerCommandDesignerView : JobDefinitionDesignerView
    {

        protected global::System.Web.UI.WebControls.DropDownList EmailProtocolDropDownList;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator EmailProtocolRequiredFieldValidator;

        protected global::System.Web.UI.WebControls.Panel EmailServerPanel;

        protected global::System.Web.UI.WebControls.TextBox EmailServerTextBox;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator EmailServerRequiredFieldValidator;

        protected global::System.Web.UI.WebControls.DropDownList SslModeDropDownList;

        protected Forms.Web.UI.Controls.NumericTextBox PortTextBox;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator PortRequiredFieldValidator;

        protected global::System.Web.UI.WebControls.Panel CredentialPanel;

        protected global::System.Web.UI.WebControls.TextBox CredentialNameTextBox;

        protected global::System.Web.UI.WebControls.Button CredentialNameButton;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator CredentialNameRequiredFieldValidator;

        protected global::System.Web.UI.WebControls.Panel SMTPAddressPanel;

        protected global::System.Web.UI.WebControls.Label SmtpAddressLabel;

        protected global::System.Web.UI.WebControls.TextBox SmtpAddressTextBox;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator SmtpAddressRequiredFieldValidator;

        /// <summary>
        /// Wraps the action, source folder and target folder controls; shown only for IMAP, EWS and
        /// Graph.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ActionAndFolderDiv;
        protected global::System.Web.UI.WebControls.Panel MessageActionPanel;

        protected global::System.Web.UI.WebControls.Label ActionLabel;

        protected global::System.Web.UI.WebControls.Label ActionDescriptionLabel;

        protected global::System.Web.UI.WebControls.RadioButtonList ActionRadioButonList;

        protected global::System.Web.UI.WebControls.Panel FolderPanel;

        protected global::System.Web.UI.WebControls.Label FolderLabel;

        protected global::System.Web.UI.WebControls.TextBox FolderTextBox;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator FolderRequiredFieldValidator;

        protected global::System.Web.UI.WebControls.Label MoveTargetFolderLabel;

        protected global::System.Web.UI.WebControls.TextBox MoveTargetFolderTextBox;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator MoveTargetFolderRequiredFieldValidator;

        /// <summary>
        /// Server-side check handled by OnSourceAndTargerFolderCompare; its message is set in
        /// SetValidationMessages.
        /// </summary>
        protected global::System.Web.UI.WebControls.CustomValidator FolderTargetFolderComapreValidator;

        protected global::System.Web.UI.WebControls.Panel DownloadAttachmentsCheckBoxPanel;

        protected global::System.Web.UI.WebControls.CheckBox DownloadAttachmentsCheckBox;

        protected global::System.Web.UI.WebControls.Panel SaveMailAsAttachmentCheckBoxPanel;

        protected global::System.Web.UI.WebControls.CheckBox SaveMailAsAttachmentCheckBox;

        /// <summary>
        /// Holds the connection test button, which is shown once any of the four known protocols is
        /// selected.
        /// </summary>
        protected global::System.Web.UI.WebControls.Panel TestCommandButtonPanel;

        /// <summary>
        /// Kept in view state so the form is filled from the definition only on the first request;
        /// later postbacks keep the user's edits instead of reloading the saved values.
        /// </summary>
        private bool Initialized
        {
            get { return ViewState.Get("Initialized", false); }
            set { ViewState.Set<bool>("Initialized", value); }
        }

        protected override void SaveTo(JobDefinition definition)
        {
            // Create a command instance if the definition has none.
            if (definition.Command == null)
            {
                definition.Command = new EmailListenerCommand();
            }

            EmailListenerCommand command = definition.Command as EmailListenerCommand;
            // Enum.Parse throws when the selected value is empty or is not an EmailProtocol name.
            command.Protocol = (EmailProtocol)Enum.Parse(typeof(EmailProtocol), EmailProtocolDropDownList.SelectedValue);
            if (command.Protocol.Value == EmailProtocol.Graph)
            {
                //Remove the email server and SSL mode dependency of Graph API which is not applicable
                //Set it to Null/Default value as Graph is Rest API and we can not access this value. 
                command.EmailServer = string.Empty;
                // For Graph the saved values are placeholders: an empty server, port 1 and
                // SslMode.None, which the factory ignores for Graph.
                command.Port = 1;
                command.SslMode = Email.SslMode.None;
            }
            else
            {
                command.EmailServer = EmailServerTextBox.Text;
                // An empty port box falls back to 1, the same fallback the test button uses.
                command.Port = PortTextBox.Value != null ? (int)PortTextBox.Value.Value : 1;
                command.SslMode = (SslMode)Enum.Parse(typeof(SslMode), SslModeDropDownList.SelectedValue);
            }
            // Folder handling is decided apart from the server settings, so IMAP, EWS and Graph
            // all keep the folder, action and target the user entered.
            if(command.Protocol.Value == EmailProtocol.Pop3)
            {
                //POP3 is cursor based. We should not allow folder selection.
                command.Folder = string.Empty;
                // POP3 saves the Delete action with no folders, whatever the hidden radio list
                // still holds.
                command.Action = EmailMessageInfo.Delete;
                command.MoveTargetFolder = string.Empty;
            }
            else
            {
                command.Folder = FolderTextBox.Text;
                command.Action = (EmailMessageInfo)Enum.Parse(typeof(EmailMessageInfo), ActionRadioButonList.SelectedValue);
                command.MoveTargetFolder = MoveTargetFolderTextBox.Text;

               
            }
            // Only Graph and EWS use an SMTP address; other protocols save an empty string, so a
            // value left over from an earlier protocol choice is not kept.
            if (command.Protocol.Value == EmailProtocol.Graph || command.Protocol.Value == EmailProtocol.Ews)
            {
                command.SmtpAddress = SmtpAddressTextBox.Text;
            }
            else
            {
                command.SmtpAddress = string.Empty;
            }
            // These three settings apply to every protocol and are copied unchanged.
            command.CredentialName = CredentialNameTextBox.Text;
            command.IncludeAttachmentsAndLinkedResources = DownloadAttachmentsCheckBox.Checked;
            command.IncludeMailContent = SaveMailAsAttachmentCheckBox.Checked;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!Initialized)
            {
                // Without a definition, or with a command of another type, the controls keep their
                // markup defaults, but the credential box still becomes read-only.
                var definition = Definition;
                if (definition != null)
                {
                    var command = definition.Command as EmailListenerCommand;
                    if (command != null)
                    {
                        // A missing protocol selects the empty item, so every protocol panel stays
                        // hidden.
                        EmailProtocolDropDownList.SelectedValue = command.Protocol != null ? command.Protocol.Value.ToString() : string.Empty;
                        EmailServerTextBox.Text = command.EmailServer;
                        PortTextBox.Value = command.Port;
                        CredentialNameTextBox.Text = command.CredentialName;
                        SslModeDropDownList.SelectedValue = command.SslMode.ToString();
                        FolderTextBox.Text = command.Folder;
                        ActionRadioButonList.SelectedValue = command.Action.ToString();
                        MoveTargetFolderTextBox.Text = command.MoveTargetFolder;
                        DownloadAttachmentsCheckBox.Checked = command.IncludeAttachmentsAndLinkedResources;
                        SaveMailAsAttachmentCheckBox.Checked = command.IncludeMailContent;
                        SmtpAddressTextBox.Text = command.SmtpAddress;
                        // Runs after all values are set, because panel visibility and the
                        // target-folder state depend on the protocol and action just selected.
                        EnableDisableProtocolDependentControls();
                    }
                }

                // Read-only in the browser, so the credential name is filled in through the dialog
                // that CredentialNameButton opens.
                CredentialNameTextBox.Attributes.Add("readonly", "readonly");
                Initialized = true;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.RegisterControlOnClient(CredentialNameTextBox);
            this.RegisterControlOnClient(CredentialNameButton);
            // The modal dialog script is attached to the button's client click, and its value goes
            // to the credential box named by ClientValueControl.
            RunAsListWizardOptions options = new RunAsListWizardOptions(this);            
            options.ClientValueControl = CredentialNameTextBox.ID;
            options.CancelPostBack = true;
            CredentialNameButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);



            // The messages come from resources and are assigned again on every render.
            SetValidationMessages();
        }
        private void SetValidationMessages()
        {
            CredentialNameRequiredFieldValidator.ErrorMessage = Rs.ValCredentialNameRequired;
            EmailProtocolRequiredFieldValidator.ErrorMessage = Rs.ValProtocolRequired;
            EmailServerRequiredFieldValidator.ErrorMessage = Rs.ValEmailServerRequired;
            FolderRequiredFieldValidator.ErrorMessage = Rs.ValSourceFolderRequired;
            MoveTargetFolderRequiredFieldValidator.ErrorMessage = Rs.ValTargetFolderRequired;
            PortRequiredFieldValidator.ErrorMessage = Rs.ValPortRequired;
            SmtpAddressRequiredFieldValidator.ErrorMessage = Rs.ValTargetEmailRequired;
            FolderTargetFolderComapreValidator.ErrorMessage = Rs.ValFolderAndTargetFolderForProcessedMessagesMustNotBeTheSame;
        }
        protected void btnValidate_Click(object sender, EventArgs e)
        {
            // Nothing is tested while any validator fails, so the required fields and the folder
            // comparison must pass first.
            if (Page.IsValid)
            {
                IDesigntimeJobHostManagementService jobHostService = GetService<IDesigntimeJobHostManagementService>();
                // The factory is fetched from the design-time host's email listener component,
                // which registered it in its constructor.
                IEmailAccountManagementServiceProviderFactory providerFactory = jobHostService.GetComponent<EmailListenerJobHostComponent>().GetService<IEmailAccountManagementServiceProviderFactory>();


                IUIService uiSvc = GetService<IUIService>();
                // Values are read from the form, not from the saved definition, so unsaved edits
                // are what gets tested.
                string emailServer = EmailServerTextBox.Text;
                int port = PortTextBox.Value != null ? (int)PortTextBox.Value.Value : 1;
                string credentialName = CredentialNameTextBox.Text;
                var protocol = (EmailProtocol)Enum.Parse(typeof(EmailProtocol), EmailProtocolDropDownList.SelectedValue);
                var sslMode = (SslMode)Enum.Parse(typeof(SslMode), SslModeDropDownList.SelectedValue);
                var accountFolder = FolderTextBox.Text;
                var targetFolder = MoveTargetFolderTextBox.Text;
                var smtpAddress = SmtpAddressTextBox.Text;

                // Checks run in order: the connection, then the source folder, then the target
                // folder. The first failure shows its message and stops.
                IEmailAccountManagementService emailAccountManagementService = providerFactory.GetEmailAccountManagementService(protocol, credentialName, emailServer, port, sslMode,smtpAddress);
                if (!emailAccountManagementService.Validate())
                {
                    uiSvc.ShowMessage(Rs.ValAccountConnectionFailed);
                    // Reapplies the protocol-dependent visibility and the target-folder state
                    // before returning, as the other failure branches also do.
                    EnableDisableProtocolDependentControls();
                    return;
                }

                // Blank folder fields are skipped, so for POP3, where the folder boxes are
                // cleared, only the connection is tested.
                if (!string.IsNullOrWhiteSpace(accountFolder) && !emailAccountManagementService.FolderExists(accountFolder))
                {
                    uiSvc.ShowMessage(string.Format(Rs.ValAccountFolderDoesNotExist, accountFolder, false));
                    EnableDisableProtocolDependentControls();
                    return;
                }

                if (!string.IsNullOrWhiteSpace(targetFolder) && !emailAccountManagementService.FolderExists(targetFolder))
                {
                    uiSvc.ShowMessage(string.Format(Rs.ValAccountFolderDoesNotExist, targetFolder, false));
                    EnableDisableProtocolDependentControls();
                    return;
                }

                uiSvc.ShowMessage(Rs.ValAccountConnectionSucceeded);
            }
        }
        protected void OnEmailProtocolDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            EnableDisableProtocolDependentControls();
            // Null arguments are acceptable because OnSSLChanged reads only the dropdowns; this
            // resets the port to the new protocol's default.
            OnSSLChanged(null, null);
        }
        protected void OnActionRadionButtonChanged(object sender, EventArgs e)
        {
            // Re-evaluates the target-folder box, which is cleared and disabled when Delete is
            // picked.
            EnableDisableProtocolDependentControls();
        }
        private void EnableDisableProtocolDependentControls()
        {

            // Everything is hidden first so that panels from a previously chosen protocol do not
            // stay visible; an empty or unknown value leaves all of them hidden.
            EmailServerPanel.Visible = false;
            CredentialPanel.Visible = false;
            SMTPAddressPanel.Visible = false;
            ActionAndFolderDiv.Visible = false;
            DownloadAttachmentsCheckBoxPanel.Visible = false;
            SaveMailAsAttachmentCheckBoxPanel.Visible = false;
            TestCommandButtonPanel.Visible = false;
            if (EmailProtocolDropDownList.SelectedValue == "Pop3")
            {
                EmailServerPanel.Visible = true;
                CredentialPanel.Visible = true;
                DownloadAttachmentsCheckBoxPanel.Visible = true;
                SaveMailAsAttachmentCheckBoxPanel.Visible = true;
                TestCommandButtonPanel.Visible= true;
                //POP3 is cursor based. We should not allow folder selection.
                FolderTextBox.Text = string.Empty;
                MoveTargetFolderTextBox.Text = string.Empty;
            }
            else if (EmailProtocolDropDownList.SelectedValue == "Imap")
            {
                EmailServerPanel.Visible = true;
                CredentialPanel.Visible = true;
                ActionAndFolderDiv.Visible = true;
                DownloadAttachmentsCheckBoxPanel.Visible = true;
                SaveMailAsAttachmentCheckBoxPanel.Visible = true;
                TestCommandButtonPanel.Visible= true;
                
            }
            else if (EmailProtocolDropDownList.SelectedValue == "Ews")
            {

                EmailServerPanel.Visible = true;
                CredentialPanel.Visible = true;
                SMTPAddressPanel.Visible = true;
                ActionAndFolderDiv.Visible = true;
                DownloadAttachmentsCheckBoxPanel.Visible = true;
                SaveMailAsAttachmentCheckBoxPanel.Visible = true;
                TestCommandButtonPanel.Visible= true;
            }
            else if (EmailProtocolDropDownList.SelectedValue == "Graph")
            {
                // Graph shows no server panel, which matches SaveTo saving no real server, port or
                // SSL mode for it.
                CredentialPanel.Visible = true;
                SMTPAddressPanel.Visible = true;
                ActionAndFolderDiv.Visible = true;
                DownloadAttachmentsCheckBoxPanel.Visible = true;
                SaveMailAsAttachmentCheckBoxPanel.Visible = true;
                TestCommandButtonPanel.Visible= true;
            }

            
            // Skipped when no protocol is chosen. With Delete selected, the target folder is
            // cleared and its validator disabled, so a delete action does not require a target;
            // any other action requires one again.
            if (!string.IsNullOrWhiteSpace(EmailProtocolDropDownList.SelectedValue))
            {
                if (ActionRadioButonList.SelectedValue == EmailMessageInfo.Delete.ToString())
                {
                    MoveTargetFolderTextBox.Text = string.Empty;
                    MoveTargetFolderTextBox.Enabled = false;
                    MoveTargetFolderRequiredFieldValidator.Enabled = false;
                }
                else
                {
                    MoveTargetFolderRequiredFieldValidator.Enabled = true;
                    MoveTargetFolderTextBox.Enabled = true;
                }
            }
        }
        /// <summary>
        /// Overwrites the port box with the conventional port for the protocol and SSL choice: POP3
        /// 110 or 995, IMAP 143 or 993, EWS 80 or 443, where the first port applies only to
        /// SslMode.None. For example, IMAP with any other SSL mode gets 993. Graph or no protocol
        /// gives 1, the same placeholder SaveTo uses.
        /// </summary>
        protected void OnSSLChanged(object sender, EventArgs e)
        {
            int port = 1;


            if (EmailProtocolDropDownList.SelectedValue == "Pop3")
            {
                if (SslModeDropDownList.SelectedValue == SslMode.None.ToString())
                    port = 110;
                else
                    port = 995;


            }
            else if (EmailProtocolDropDownList.SelectedValue == "Imap")
            {
                if (SslModeDropDownList.SelectedValue == SslMode.None.ToString())
                    port = 143;
                else
                    port = 993;
            }
            else if (EmailProtocolDropDownList.SelectedValue == "Ews")
            {
                if (SslModeDropDownList.SelectedValue == SslMode.None.ToString())
                    port = 80;
                else
                    port = 443;
            }
            PortTextBox.Value = port;
        }
        /// <summary>
        /// Fails only when both folder boxes are non-blank and equal after trimming, ignoring case.
        /// For example, " Inbox" and "INBOX" fail, while an empty target passes.
        /// </summary>
        protected void OnSourceAndTargerFolderCompare(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            if (!string.IsNullOrWhiteSpace(FolderTextBox.Text) && !string.IsNullOrWhiteSpace(MoveTargetFolderTextBox.Text) && FolderTextBox.Text.Trim().Equals(MoveTargetFolderTextBox.Text.Trim(), System.StringComparison.OrdinalIgnoreCase))
            {
                args.IsValid = false;
            }
        }

    }
}
