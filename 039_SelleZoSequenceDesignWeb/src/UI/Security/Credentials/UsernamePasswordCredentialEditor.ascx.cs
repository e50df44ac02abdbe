/*
 * Edits a username-and-password credential for the credential table. The credential object is kept
 * in view state across postbacks. OnPreRender fills the text boxes, labels and validator messages
 * only on the first render, and later input stays in the controls. Save copies the edited values
 * onto that same object and returns it. OnNameServerValidate rejects a name that another
 * credential already uses.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Security.Credentials
{
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    public partial class UsernamePasswordCredentialEditor : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>, ICredentialEditor
    {
        #region Properties

        /// <summary>
        /// Held in view state, so the whole object, stored password included, persists across
        /// postbacks.
        /// </summary>
        public UsernamePasswordCredentialDefinition Credential
        {
            get
            {
                return ViewState.Get<UsernamePasswordCredentialDefinition>("Credential");
            }
            set
            {
                ViewState.Set<UsernamePasswordCredentialDefinition>("Credential", value);
            }
        }

        public override Guid SystemTableId
        {
            get
            {
                return CredentialDefinition.TableDataSourceGuid;
            }
        }

        /// <summary>
        /// Set by the host. It decides whether the name check has to skip the credential's own Id.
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
        /// Marks that the one-time setup in OnPreRender has run, so later postbacks do not
        /// overwrite what the user typed.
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
        /// The base editor checks the name box for disallowed characters and reports
        /// SpecialCharactersErrorMessage.
        /// </summary>
        protected override ITextControl ControlToValidateForSpecialCharacters
        {
            get { return NameTextBox; }
        }

        #endregion Properties

        #region ICredentialEditor Members

        ICredential ICredentialEditor.Credential
        {
            get
            {
                return Credential;
            }
            set
            {
                Credential = (UsernamePasswordCredentialDefinition)value;
            }
        }

        /// <summary>
        /// Returns the same view-state instance it edits, not a copy.
        /// </summary>
        public ICredential Save()
        {
            Credential.Name = NameTextBox.Text;
            Credential.Username = UserNameTextBox.Text;
            // A blank password keeps a stored credential's password. The credential holds it as
            // stored, encrypted, and saving encrypts it again, so it is decrypted first. A new
            // credential has none and takes the blank.
            if (string.IsNullOrEmpty(PasswordTextBox.Text) && Credential.Password != null)
            {
                Credential.Password = Cryptography.Decrypt(Credential.Password);
            }
            else
            {
                Credential.Password = PasswordTextBox.Text;
            }

            return this.Credential;
        }

        #endregion ICredentialEditor Members

        #region Event Handlers

        protected override void OnPreRender(EventArgs e)
        {
            if (!Initialized)
            {
                // The password box is never filled, so the stored password is not written into the
                // form.
                if (Credential != null)
                {
                    NameTextBox.Text = Credential.Name;
                    UserNameTextBox.Text = Credential.Username;
                }

                // Labels are HTML-encoded before display, while validator messages are assigned as
                // they are.
                NameLabel.Text = Resources.RsFieldLabels.Name.HtmlEncode();
                UsernameLabel.Text = Resources.RsFieldLabels.UserName.HtmlEncode();
                PasswordLabel.Text = Resources.RsFieldLabels.Password.HtmlEncode();
                ConfirmLabel.Text = Resources.RsFieldLabels.ConfirmPassword.HtmlEncode();

                NameRequiredFieldValidator.ErrorMessage = Resources.RsAlerts.NameEmpty;
                NameCustomValidator.ErrorMessage = Resources.RsAlerts.NameUnique;
                SpecialCharactersErrorMessage = Resources.RsAlerts.NameSpecialCharacter2;
                UsernameRequiredFieldValidator.ErrorMessage = string.Format(Resources.RsAlerts.Required, Resources.RsFieldLabels.UserName);
                PasswordCompareValidator.ErrorMessage = Resources.RsAlerts.PasswordsDoNotMatch;

                Initialized = true;
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Names are compared ignoring case. A new credential fails on any match; an existing one
        /// skips its own Id, so keeping its current name passes.
        /// </summary>
        protected void OnNameServerValidate(object source, ServerValidateEventArgs args)
        {
            if (IsNew)
            {
                args.IsValid = !CredentialDefinition.GetCredentials(this).Any(d => String.Compare(d.Name, args.Value, true) == 0);
            }
            else
            {
                args.IsValid = !CredentialDefinition.GetCredentials(this).Any(d => d.Id != this.Credential.Id && String.Compare(d.Name, args.Value, true) == 0);
            }
        }

        #endregion Event Handlers

        #region Helper Methods

        /// <summary>
        /// Both overloads forward to the UI service obtained through GetService.
        /// </summary>
        private void ShowError(string error)
        {
            this.GetService<IUIService>().ShowError(error);
        }

        private void ShowError(Exception error)
        {
            this.GetService<IUIService>().ShowError(error);
        }

        #endregion Helper Methods
    }
}
