/*
 * A user control that edits the settings of one connection. It fills its text boxes and radio
 * buttons from a Connection on the first request, and copies them back into that Connection on
 * every read of the Connection property. The password is never sent back to the browser: only its
 * encrypted form is kept in view state, and a row of asterisks of the same length is rendered in
 * its place. TestConnection and GetValidConnection both validate and then try the connection, and
 * on failure build a message showing the connection string with the username filled in and the
 * second placeholder replaced by an ellipsis.
 */
namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.SAPConnector.Models;
    using SelleZo.Sequence.SAPConnector.Utility;

    public partial class SAPConnectionStringEditor : SequenceUserControl
    {
        /// <summary>
        /// The model being edited. It may be set from outside before PreRender, and it is created
        /// on demand when the form is read without one.
        /// </summary>
        private Connection connection;

        public SAPConnectionStringEditor()
        { }

        #region Properties

        internal Connection Connection
        {
            // Every read copies the current control values into the model first, so callers always
            // get what the form shows. Setting only stores the object; the controls are filled
            // later, in OnPreRender.
            get { this.SetConnectionValues(); return this.connection; }
            set { this.connection = value; }
        }

        /// <summary>
        /// Holds the password only in encrypted form, and across postbacks, so the plain text never
        /// needs to travel back to the client.
        /// </summary>
        private string EncryptedPassword
        {
            get { return this.ViewState.Get<string>("EncryptedPassword"); }
            set { this.ViewState.Set<string>("EncryptedPassword", value); }
        }

        /// <summary>
        /// Number of characters in the real password. Render uses it to draw that many asterisks,
        /// and the change handler uses the same string to tell an untouched box from a new entry.
        /// </summary>
        private int PasswordLength
        {
            get { return this.ViewState.Get<int>("PasswordLength"); }
            set { this.ViewState.Set<int>("PasswordLength", value); }
        }

        #endregion Properties

        #region Event Handlers

        protected override void OnPreRender(EventArgs e)
        {
            // Controls are filled only on the first request; on postbacks the posted values must
            // win. A page that sets Connection in its own OnPreRender does so before this runs,
            // because parent controls get PreRender before their children.
            if (!this.IsPostBack)
            {
                this.InitConnectionValues();
            }

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // A password TextBox does not echo its value, so the value attribute is written by
            // hand. A stored 6-character password renders as "******".
            this.PasswordTextBox.Attributes["value"] = new string('*', this.PasswordLength);
            base.Render(writer);
        }

        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// Returns false with a short message when required fields are empty, and otherwise the
        /// outcome of a live test, in both cases with text ready to show to the user.
        /// </summary>
        internal bool TestConnection(out string msg)
        {
            var conn = this.Connection;

            if (!conn.Validate())
            {
                msg = "Not all parameters were filled.";
                return false;
            }

            Exception ex;
            if (conn.Test(out ex))
            {
                msg = "The application connected successfully to the SAP/R3 System using the given connection parameters!";
                return true;
            }
            else
            {
                string connString;

                try
                {
                    // The username goes into the first placeholder, and the second is shown as an
                    // ellipsis instead of a value. If formatting throws, the message falls back to
                    // "n/a".
                    connString = conn.ToFormatString();
                    connString = connString.Replace("\"{0}\"", conn.Username);
                    connString = connString.Replace("\"{1}\"", "...");
                }
                catch
                {
                    connString = "n/a";
                }

                msg = "The application could not successfully connect to the SAP/R3 System using the given connection parameters.\n\nThe connection string applied:\n" + connString + "\n\nThe error message returned:\n\n" + ex.Message + "\n";
                return false;
            }
        }

        /// <summary>
        /// Works like TestConnection, but also hands back the built Connection, and leaves msg null
        /// when the test succeeds.
        /// </summary>
        internal bool GetValidConnection(out Connection conn, out string msg)
        {
            conn = this.Connection;
            msg = null;

            if (!conn.Validate())
            {
                msg = "Not all parameters were filled.";
                return false;
            }

            Exception ex;
            if (conn.Test(out ex))
            {
                return true;
            }
            else
            {
                string connString;

                try
                {
                    connString = conn.ToFormatString();
                    connString = connString.Replace("\"{0}\"", conn.Username);
                    connString = connString.Replace("\"{1}\"", "...");
                }
                catch
                {
                    connString = "n/a";
                }

                msg = "The application could not successfully connect to the SAP/R3 System using the given connection parameters.\n\nThe connection string applied:\n" + connString + "\n\nThe error message returned:\n\n" + ex.Message + "\n";
                return false;
            }
        }

        protected void OnPasswordTextBoxTextChanged(object sender, EventArgs e)
        {
            string password = ((TextBox)sender).Text;

            // If the posted text still equals the asterisk string written by Render, the user did
            // not change the password, and the stored encrypted value is kept.
            if (password != new string('*', this.PasswordLength))
            {
                if (!string.IsNullOrEmpty(password))
                {
                    // A new password is encrypted at once and the box is locked, so later
                    // postbacks post the asterisks and take the unchanged path above.
                    this.EncryptedPassword = Helper.EncryptPassword(password);
                    this.PasswordTextBox.ReadOnly = true;
                    this.NewPasswordPlaceHolder.Visible = true;
                    this.PasswordLength = password.Length;
                }
                else
                {
                    // An empty entry clears the stored password and unlocks the box for typing.
                    this.EncryptedPassword = string.Empty;
                    this.PasswordTextBox.ReadOnly = false;
                    this.NewPasswordPlaceHolder.Visible = false;
                }
            }
        }

        private void InitConnectionValues()
        {
            // With no model to show, only the new-password area is hidden and every field stays
            // blank.
            if (this.connection == null)
            {
                this.NewPasswordPlaceHolder.Visible = false;
                return;
            }

            this.ClientTextBox.Text = this.connection.Client;
            this.LanguageTextBox.Text = this.connection.Language;
            this.UsernameTextBox.Text = this.connection.Username;

            // The model already holds the encrypted password, so it is stored as it is. Its length
            // is found by decrypting it, so the asterisk string matches the real password.
            this.EncryptedPassword = this.connection.Password;

            if (string.IsNullOrEmpty(this.connection.Password))
            {
                this.NewPasswordPlaceHolder.Visible = false;
            }
            else
            {
                this.PasswordTextBox.ReadOnly = true;
                this.PasswordLength = Helper.DecryptPassword(this.connection.Password).Length;
                this.NewPasswordPlaceHolder.Visible = true;
            }

            this.ExtensionsTextBox.Text = this.connection.Extensions;

            // Only the fields that belong to the chosen connection type are filled, and the
            // matching radio button is checked.
            switch (this.connection.Type)
            {
                case ConnectionType.SingleApplicationServer:
                    this.SingleAppServerRadioButton.Checked = true;
                    this.HostTextBox.Text = this.connection.Host;
                    this.SystemNumberTextBox.Text = this.connection.SystemNumber;
                    break;
                case ConnectionType.LoadBalancing:
                    this.LoadBalancingRadioButton.Checked = true;
                    this.MessageServerTextBox.Text = this.connection.MessageServer;
                    this.SIDTextBox.Text = this.connection.SID;
                    this.LogonGroupTextBox.Text = this.connection.LogonGroup;
                    break;
                case ConnectionType.HTTPUrl:
                    this.HttpUrlRadioButton.Checked = true;
                    this.HttpUrlTextBox.Text = this.connection.HTTPUrl;
                    break;
            }
        }

        /// <summary>
        /// Writes every control value into the model, creating the model if none was set. Fields of
        /// connection types that are not selected keep whatever values they had.
        /// </summary>
        private void SetConnectionValues()
        {
            if (this.connection == null)
            {
                this.connection = new Connection();
            }

            this.connection.Client = this.ClientTextBox.Text;
            this.connection.Language = this.LanguageTextBox.Text;
            this.connection.Username = this.UsernameTextBox.Text;
            // A missing encrypted password is stored as an empty string, never as null.
            this.connection.Password = this.EncryptedPassword ?? string.Empty;
            this.connection.Extensions = this.ExtensionsTextBox.Text;

            if (this.SingleAppServerRadioButton.Checked)
            {
                this.connection.Type = ConnectionType.SingleApplicationServer;
                this.connection.Host = this.HostTextBox.Text;
                this.connection.SystemNumber = this.SystemNumberTextBox.Text;
            }
            else if(this.LoadBalancingRadioButton.Checked)
            {
                this.connection.Type = ConnectionType.LoadBalancing;
                this.connection.MessageServer = this.MessageServerTextBox.Text;
                this.connection.SID = this.SIDTextBox.Text;
                this.connection.LogonGroup = this.LogonGroupTextBox.Text;
            }
            else if(this.HttpUrlRadioButton.Checked)
            {
                this.connection.Type = ConnectionType.HTTPUrl;
                this.connection.HTTPUrl = this.HttpUrlTextBox.Text;
            }
        }

        #endregion Private Methods
    }
}
