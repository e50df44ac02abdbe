using System;
using System.Windows.Forms;

namespace SelleZo.Sequence.Toolkit
{
    public partial class frmEncryptDecrypt : System.Windows.Forms.Form
    {
        #region Constructors

        public frmEncryptDecrypt()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Encrypts or decrypts text with the Sequence engine's own cryptography, the same one that
        /// reads the credentials of ConnectionStrings and the forms authentication passwords.
        /// </summary>
        /// <param name="text">Clear text to encrypt, or encrypted text to decrypt</param>
        /// <param name="encrypt">true to encrypt, false to decrypt</param>
        public static string EncryptDecrypt(string text, bool encrypt)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentException(encrypt ? "Enter the text to encrypt." : "Enter the text to decrypt.");
            }

            return encrypt
                ? SelleZo.Sequence.Security.Cryptography.Encrypt(text)
                : SelleZo.Sequence.Security.Cryptography.Decrypt(text);
        }

        private void runEncryptDecrypt(bool encrypt)
        {
            try
            {
                this.txtOutput.Text = EncryptDecrypt(this.txtInput.Text, encrypt);
            }
            catch (ArgumentException ex)
            {
                Program.showMessage(ex.Message, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                Program.showExceptionMessage(ex);
                Program.writeExceptionToLogFile(this.Text, ex);
            }
        }

        #region Control Events

        private void btnEncrypt_Click(object sender, EventArgs e)
        {
            runEncryptDecrypt(true);
        }

        private void btnDecrypt_Click(object sender, EventArgs e)
        {
            runEncryptDecrypt(false);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion Control Events

        #endregion Methods
    }
}
