/*
 * Sends a test e-mail through an SMTP server typed into a dialog, to check that the server, port,
 * SSL setting and login work. The click handler reads the SMTPTesterConfig section from the
 * application configuration and passes it, with the field values, to SendTestEmail. That method
 * validates the input, builds the message and sends it. Invalid input is reported as a warning;
 * any other failure, including an error from the mail server, is shown and written to the log
 * file.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;
using SelleZo.Sequence.Toolkit.Configuration;

namespace SelleZo.Sequence.Toolkit
{
    public partial class frmSMTPTester : System.Windows.Forms.Form
    {
        #region Constructors

        public frmSMTPTester()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Sends a test e-mail through the SMTP server, from the sender and with the subject of the
        /// SMTPTesterConfig section. Without a user name the server is used without logging in.
        /// </summary>
        public static void SendTestEmail(SMTPTesterConfig smtpTesterConfig, string server, string port, string username, string password, bool enableSsl, string toAddress)
        {
            int portNumber;

            if (string.IsNullOrEmpty(server))
            {
                throw new ArgumentException("Enter the SMTP server.");
            }
            // Port text such as "587" passes; "0", "65536" or non-numeric text raise the warning.
            if (!int.TryParse(port, out portNumber) || portNumber < 1 || portNumber > 65535)
            {
                throw new ArgumentException("Enter a port number between 1 and 65535.");
            }
            // Only presence is checked here. A malformed address makes the MailMessage constructor
            // throw a FormatException, which the click handler treats as a general error, not a
            // warning.
            if (string.IsNullOrEmpty(toAddress))
            {
                throw new ArgumentException("Enter the address to send the test e-mail to.");
            }

            // The sender comes from configuration, not from the dialog, and the using block
            // disposes the message after sending.
            using (MailMessage message = new MailMessage(smtpTesterConfig.FromAddress, toAddress))
            {
                message.Subject = smtpTesterConfig.Subject;
                // With the default fields the body names localhost:25.
                message.Body = string.Format("This is a test e-mail sent by the Sequence Toolkit through {0}:{1}.", server, portNumber);

                SmtpClient client = new SmtpClient(server, portNumber);
                client.EnableSsl = enableSsl;
                // With an empty user name no credentials are set, so the server is used without
                // logging in and the password field is ignored.
                if (!string.IsNullOrEmpty(username))
                {
                    client.Credentials = new NetworkCredential(username, password);
                }
                // Send blocks until the server answers, and a failure on the SMTP side reaches the
                // caller as an exception.
                client.Send(message);
            }
        }

        #region Control Events

        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // This section supplies the sender address and subject of the test message.
                SMTPTesterConfig smtpTesterConfig =
                    (SMTPTesterConfig)System.Configuration.ConfigurationManager.GetSection("SMTPTesterConfig");

                SendTestEmail(smtpTesterConfig, this.txtServer.Text, this.txtPort.Text, this.txtUsername.Text,
                    this.txtPassword.Text, this.chkEnableSsl.Checked, this.txtTo.Text);
                // Reached only when Send returned without throwing.
                Program.showMessage("The test e-mail was sent to " + this.txtTo.Text, MessageBoxIcon.Information);
            }
            catch (ArgumentException ex)
            {
                Program.showMessage(ex.Message, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                Program.showExceptionMessage(ex);
                // The failure is logged with the form's title as its source.
                Program.writeExceptionToLogFile(this.Text, ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion Control Events

        #endregion Methods
    }
}
