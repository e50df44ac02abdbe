/*
 * Edits one SMTP connection definition inside the connection wizard dialog, holding it in view
 * state between postbacks. The hosting wizard sets Definition, a copy of a stored connection, or
 * sets IsNew in its own prerender, which ASP.NET runs before this child control's prerender. On
 * the first prerender the inputs are filled from that definition. On every prerender the labels,
 * the validator messages and the credential picker's dialog link are set again. The wizard's OK
 * handler then calls Save, which either builds and adds a new definition or copies the inputs onto
 * the held one and updates it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Net.Email.Design.Web.UI.Tables;
using SelleZo.Sequence.Net.Email.Resources;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;
using RsFieldLabels = SelleZo.Sequence.Net.Email.Design.Web.UI.Tables.Resources.RsFieldLabels;
using RsAlerts = SelleZo.Sequence.Net.Email.Design.Web.UI.Tables.Resources.RsAlerts;
// The editor's labels, text boxes, button and check box are the ASP.NET ones (as in the e-mail designer's other views);
// only the number box is the forms library's.
using Label = System.Web.UI.WebControls.Label;
using TextBox = System.Web.UI.WebControls.TextBox;
using Button = System.Web.UI.WebControls.Button;
using CheckBox = System.Web.UI.WebControls.CheckBox;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public class SmtpConnectionEditor : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>
    {
        private EntityDataModel dataModel;

        protected Label NameLabel;
        protected TextBox NameTextBox;
        protected RequiredFieldValidator NameRequiredFieldValidator;
        protected CustomValidator NameCustomValidator;
        protected Label ServerLabel;
        protected TextBox ServerTextBox;
        protected RequiredFieldValidator ServerRequiredFieldValidator;
        protected Label PortLabel;
        protected NumericTextBox PortTextBox;
        protected RequiredFieldValidator PortRequiredFieldValidator;
        protected RangeValidator PortRangeValidator;
        protected Label CredentialNameLabel;
        protected TextBox CredentialNameTextBox;
        protected Button CredentialNameButton;
        protected CheckBox SslCheckBox;

        /// <summary>
        /// Same id as SmtpConnectionsList's, so the editor and the list name the same system table
        /// to their base classes.
        /// </summary>
        public override Guid SystemTableId
        {
            get
            {
                return new Guid("0543B2E9-3595-45C4-BC57-9F44CF11B22A");
            }
        }

        /// <summary>
        /// Built on first read and cached in the field; the field is not in view state, so each
        /// request loads the model again.
        /// </summary>
        private EntityDataModel DataModel
        {
            get
            {
                if (dataModel == null)
                {
                    IEntityDataModelService service = GetService<IEntityDataModelService>();
                    dataModel = service.GetDataModel((EntityNamespace)"sys:Email");
                }

                return dataModel;
            }
        }

        /// <summary>
        /// Kept in view state so the definition the wizard hands in, or the one Save creates, is
        /// still there on the OK postback. It is null for a new connection, or when the wizard's
        /// lookup found nothing.
        /// </summary>
        public SmtpConnectionDefinition Definition
        {
            get
            {
                return ViewState.Get<SmtpConnectionDefinition>("Definition");
            }
            set
            {
                ViewState.Set<SmtpConnectionDefinition>("Definition", value);
            }
        }

        /// <summary>
        /// Set by the wizard for a new connection. Save clears it after adding, so a second Save on
        /// the same control updates the connection instead of adding it again.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return ViewState.Get<bool>("IsNew");
            }
            set
            {
                ViewState.Set<bool>("IsNew", value);
            }
        }

        /// <summary>
        /// Guards the one-time filling of the inputs from Definition, so that later postbacks keep
        /// what the user typed.
        /// </summary>
        private bool Initialized
        {
            get
            {
                return ViewState.Get<bool>("Initialized");
            }
            set
            {
                ViewState.Set<bool>("Initialized", value);
            }
        }

        /// <summary>
        /// The base class checks this box, the name, for special characters and reports failures
        /// with SpecialCharactersErrorMessage, which OnPreRender sets.
        /// </summary>
        protected override ITextControl ControlToValidateForSpecialCharacters
        {
            get
            {
                return NameTextBox;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            SmtpConnectionDefinition definition = Definition;

            // Only the first prerender copies the definition into the inputs. With no definition,
            // as for a new connection, the inputs stay empty.
            if (!Initialized)
            {
                try
                {
                    if (definition != null)
                    {
                        NameTextBox.Text = definition.Name;
                        ServerTextBox.Text = definition.Server;
                        PortTextBox.Value = definition.Port;
                        CredentialNameTextBox.Text = definition.CredentialName;
                        SslCheckBox.Checked = definition.Ssl;
                        // The default connection's name box is disabled. A disabled TextBox posts
                        // nothing and keeps its text in view state, so Save writes the unchanged
                        // name back.
                        NameTextBox.Enabled = !definition.Default;
                    }
                }
                finally
                {
                    // Set in finally, so that if filling the inputs throws, later prerenders do
                    // not try again.
                    Initialized = true;
                }
            }

            // The credential button opens the run-as list dialog, with the credential box's client
            // ID as its value target and with CancelPostBack set. The box is read-only to the user
            // (see Render), so this dialog is the way its value is set.
            CredentialNameButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(
                    new RunAsListWizardOptions(this)
                    {
                        ClientValueControl = CredentialNameTextBox.ClientID,
                        CancelPostBack = true
                    });

            // Label.Text is written to the page without encoding, so each resource text is
            // HTML-encoded first.
            NameLabel.Text = AntiXss.HtmlEncode(RsFieldLabels.Name);
            ServerLabel.Text = AntiXss.HtmlEncode(RsFieldLabels.Server);
            PortLabel.Text = AntiXss.HtmlEncode(RsFieldLabels.Port);
            CredentialNameLabel.Text = AntiXss.HtmlEncode(RsFieldLabels.CredentialName);
            SslCheckBox.Text = AntiXss.HtmlEncode(RsFieldLabels.Ssl);

            // The field label is passed as the format argument, so one Required or Unique alert
            // text serves every field.
            NameRequiredFieldValidator.ErrorMessage =
                string.Format(RsAlerts.Required, RsFieldLabels.Name);
            NameCustomValidator.ErrorMessage =
                string.Format(RsAlerts.Unique, RsFieldLabels.Name);
            ServerRequiredFieldValidator.ErrorMessage =
                string.Format(RsAlerts.Required, RsFieldLabels.Server);
            PortRequiredFieldValidator.ErrorMessage =
                string.Format(RsAlerts.Required, RsFieldLabels.Port);
            PortRangeValidator.ErrorMessage = RsAlerts.PortRange;
            SpecialCharactersErrorMessage = RsAlerts.NameSpecialCharacter2;

            base.OnPreRender(e);
        }

        /// <summary>
        /// ReadOnly is set only while rendering, after view state has been saved, so the setting is
        /// never persisted. On the next postback the box is not read-only when ASP.NET loads posted
        /// data, and the name the dialog wrote on the client is accepted, because a read-only
        /// TextBox would drop it.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            CredentialNameTextBox.ReadOnly = true;
            base.Render(writer);
        }

        /// <summary>
        /// Returns without saving if any validator failed. Exceptions reach the caller; the
        /// wizard's OK handler shows them.
        /// </summary>
        public void Save()
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                SmtpConnectionDefinition definition;

                if (IsNew)
                {
                    // The port is read through PortTextBox.Value.Value; the required-field
                    // validator and the IsValid check above are what keep a value present.
                    definition = new SmtpConnectionDefinition(
                        NameTextBox.Text,
                        ServerTextBox.Text,
                        (int)PortTextBox.Value.Value,
                        CredentialNameTextBox.Text,
                        SslCheckBox.Checked,
                        false);

                    // The new definition becomes Definition and IsNew is cleared, so the wizard
                    // can read the new Id for the dialog's return value.
                    AddSystemDefinitionObject(definition);
                    Definition = definition;
                    IsNew = false;
                }
                else
                {
                    definition = Definition;

                    // Reached when editing but the wizard's lookup returned no definition. The
                    // wizard's OK handler catches this exception and shows it.
                    if (definition == null)
                    {
                        throw new InvalidOperationException(
                            Rs.ExSmtpConnectionDefinitionRequired);
                    }
                    
                    definition.Name = NameTextBox.Text;
                    definition.Server = ServerTextBox.Text;
                    definition.Port = (int)PortTextBox.Value.Value;
                    definition.CredentialName = CredentialNameTextBox.Text;
                    definition.Ssl = SslCheckBox.Checked;
                    
                    UpdateSystemDefinitionObject(definition);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the held definition by id, unless it is new and was never stored. It also does
        /// nothing when the page is invalid.
        /// </summary>
        public void Delete()
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                ISystemDefinitionObject definition = Definition;
                
                if (!IsNew)
                {
                    DeleteSystemDefinitionObject(definition.Id);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
