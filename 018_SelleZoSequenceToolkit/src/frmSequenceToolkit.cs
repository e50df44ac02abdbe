/*
 * Acts as the toolkit's main menu. On load it sets the version label and stores a help sentence in
 * each button's Tag; hovering a button copies that Tag into the read-only help box, and leaving
 * clears it. Each tool button opens its own form as a modal dialog. The license button first fills
 * the generator form with one checkbox per configured product. Errors from the knowledge-center
 * link and the encryption tool are shown in a message box and also appended to the log file
 * through Program.
 */
using SelleZo.Sequence.Toolkit.Configuration;
using System.Windows.Forms;

namespace SelleZo.Sequence.Toolkit
{
    public partial class frmSequenceToolkit : System.Windows.Forms.Form
    {
        #region Properties

        public SaveFileDialog saveFileDialog = new SaveFileDialog();

        #endregion Properties

        #region Constructors

        public frmSequenceToolkit()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        #region Control Events

        private void btn_MouseHover(object sender, System.EventArgs e)
        {
            // This relies on frmSequenceToolkit_Load having set a Tag on the button; all six
            // buttons wired to this handler get one there.
            this.txtHelp.Text = (sender as System.Windows.Forms.Button).Tag.ToString();
        }

        private void btn_MouseLeave(object sender, System.EventArgs e)
        {
            this.txtHelp.Text = "";
        }

        private void frmSequenceToolkit_Load(object sender, System.EventArgs e)
        {
            // This replaces the designer's placeholder version text with the running product
            // version, prefixed with "v".
            this.lblVersion.Text = "v" + System.Windows.Forms.Application.ProductVersion.ToString();

            this.btnEncrypterDecrypter.Tag = "Encrypt credentials for Sequence ConnectionStrings or password for forms authentication";
            this.btnLicReqGen.Tag = "Generate a license activation request file to acquire your Sequence license file(s)";
            this.btnLDAPQueryTester.Tag = "Run an LDAP query and get the results in a CSV file. Test your filters before implementing for ADSS";
            this.btnSMTPTester.Tag = "Send a test email through your SMTP server to verify functionallity. Useful for troubleshooting BRS email sending issues";
            this.btnPortTesting.Tag = "Check if a specific port is open on a server";
            this.btnExit.Tag = "Leaving so soon?";
        }

        private void lblMembers_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The target comes from the KCURL appSettings entry. If starting it fails, the
                // error is shown and then logged, with the form title as the source.
                System.Diagnostics.Process.Start(System.Configuration.ConfigurationManager.AppSettings["KCURL"]);
            }
            catch (System.Exception ex)
            {
                Program.showExceptionMessage(ex);
                Program.writeExceptionToLogFile(this.Text, ex);
            }
        }

        #endregion Control Events

        #region Main Buttons

        private void btnEncrypterDecrypter_Click(object sender, System.EventArgs e)
        {
            try
            {
                frmEncryptDecrypt frmEncryptDecrypt = new frmEncryptDecrypt();
                // ShowDialog blocks the menu until the tool form closes.
                frmEncryptDecrypt.ShowDialog();
            }
            catch (System.Exception ex)
            {
                Program.showExceptionMessage(ex);
                Program.writeExceptionToLogFile(this.Text, ex);
            }
        }

        private void btnLicReqGen_Click(object sender, System.EventArgs e)
        {
            // The product list comes from the LicenseRequestGeneratorConfig section of the
            // application configuration.
            LicenseRequestGeneratorConfig licenseRequestGeneratorConfig =
                (LicenseRequestGeneratorConfig)System.Configuration.ConfigurationManager.GetSection("LicenseRequestGeneratorConfig");

            frmLicenseRequestGenerator frmLicenseRequestGenerator = new frmLicenseRequestGenerator();

            CheckBox checkBoxProduct;
            int locationX = 1;
            int locationY = 0;

            for (int iLicProds = 0; iLicProds < licenseRequestGeneratorConfig.Products.Count; iLicProds++)
            {
                checkBoxProduct = new CheckBox();
                checkBoxProduct.Text = licenseRequestGeneratorConfig.Products[iLicProds].ProductName;
                checkBoxProduct.Width = 150;
                // The Name carries the product GUID as text, while the Text shows the product
                // name.
                checkBoxProduct.Name = licenseRequestGeneratorConfig.Products[iLicProds].ProductGUID.ToString();

                // Every third product after the first starts a new column: locationX moves on by
                // 10 and the row resets.
                if (iLicProds % 3 == 0 & iLicProds != 0)
                {
                    locationX += 10;
                    locationY = 0;
                }

                // For example, products 0, 1 and 2 land at x=15 with y=90, 115 and 140. Product 3
                // has locationX=11, so it lands at x=165, y=90.
                checkBoxProduct.Location = new System.Drawing.Point(15 * locationX, 90 + 25 * (locationY));
                frmLicenseRequestGenerator.Controls.Add(checkBoxProduct);

                locationY++;
            }

            frmLicenseRequestGenerator.ShowDialog();
        }

        private void btnExit_Click(object sender, System.EventArgs e)
        {
            // This ends the message loop started by Application.Run in Main, which closes every
            // open form.
            Application.Exit();
        }

        private void btnSMTPTester_Click(object sender, System.EventArgs e)
        {
            frmSMTPTester frmSMTPTester = new frmSMTPTester();
            frmSMTPTester.ShowDialog();
        }

        private void btnLDAPQueryTester_Click(object sender, System.EventArgs e)
        {
            frmLDAPQueryTester frmLDAPQueryTester = new frmLDAPQueryTester();
            frmLDAPQueryTester.ShowDialog();
        }

        private void btnPortTesting_Click(object sender, System.EventArgs e)
        {
            frmPortTester frmPortTester = new frmPortTester();
            frmPortTester.ShowDialog();
        }

        #endregion Main Buttons

        #endregion Methods
    }
}
