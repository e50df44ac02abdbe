/*
 * Builds a license request file for this machine from a dialog. btnGenerate_Click gathers the
 * GUIDs of the ticked product checkboxes, asks for a target file, and passes them with the entered
 * product key to GenerateLicenseRequest. That method validates the input, creates one
 * ActivationRequest per product sharing a single hardware hash and the current culture's LCID, and
 * serializes the resulting LicenseRequestPackage as XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using SelleZo.Licensing.Activation;
using SelleZo.Licensing.Constraints;

namespace SelleZo.Sequence.Toolkit
{
    public partial class frmLicenseRequestGenerator : System.Windows.Forms.Form
    {
        #region Properties

        /// <summary>
        /// Reused across clicks; btnGenerate_Click sets its filter and default file name again each
        /// time.
        /// </summary>
        public SaveFileDialog saveFileDialog = new SaveFileDialog();

        #endregion Properties

        #region Constructors

        public frmLicenseRequestGenerator()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Writes a license request package with one activation request per product for this
        /// machine, built as the license installer builds its online request, to be sent in to get
        /// the license files.
        /// </summary>
        /// <param name="productKey">Product key the requests are made for</param>
        /// <param name="productGuids">The products ticked in the window</param>
        /// <param name="fileName">Request file to write</param>
        public static void GenerateLicenseRequest(string productKey, IList<Guid> productGuids, string fileName)
        {
            // Both checks throw before the file is opened, so an empty key or no ticked product
            // leaves no file behind even though a file was already chosen.
            if (string.IsNullOrEmpty(productKey))
            {
                throw new ArgumentException("Enter the product key.");
            }
            if (productGuids.Count == 0)
            {
                throw new ArgumentException("Tick at least one product to request a license for.");
            }

            // The hash is read once and shared by every request in the package.
            byte[] hash = MachineConstraint.GetHardwareHash();
            ActivationRequest[] activationRequests = new ActivationRequest[productGuids.Count];
            for (int iProduct = 0; iProduct < productGuids.Count; iProduct++)
            {
                activationRequests[iProduct] = new ActivationRequest();
                activationRequests[iProduct].Lcid = CultureInfo.CurrentCulture.LCID;
                activationRequests[iProduct].MachineHash = hash;
                activationRequests[iProduct].ProductGuid = productGuids[iProduct];
                activationRequests[iProduct].ProductKey = productKey;
            }

            LicenseRequestPackage licenseRequestPackage = new LicenseRequestPackage();
            licenseRequestPackage.ActivationRequests = activationRequests;

            // FileMode.Create truncates an existing file of the same name.
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                new XmlSerializer(typeof(LicenseRequestPackage)).Serialize(stream, licenseRequestPackage);
            }
        }

        #region Control Events

        private void btnGenerate_Click(object sender, EventArgs e)
        {
            try
            {
                // The main window names each product checkbox after the product GUID.
                List<Guid> productGuids = new List<Guid>();
                // Only the form's direct child controls are scanned, so a checkbox inside a
                // container control is not picked up. A checkbox name that is not a GUID makes the
                // Guid constructor throw FormatException, which falls to the general handler below
                // and is logged.
                foreach (Control control in this.Controls)
                {
                    CheckBox checkBoxProduct = control as CheckBox;
                    if (checkBoxProduct != null && checkBoxProduct.Checked)
                    {
                        productGuids.Add(new Guid(checkBoxProduct.Name));
                    }
                }

                this.saveFileDialog.Filter = "License request files (*.xml)|*.xml";
                this.saveFileDialog.FileName = "LicenseRequest.xml";
                // Validation runs only after the dialog closes with OK, so the user picks a file
                // before learning that the key or products are missing; cancelling does nothing.
                if (this.saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    GenerateLicenseRequest(this.txtProductKey.Text, productGuids, this.saveFileDialog.FileName);
                    Program.showMessage("The license request file was written to " + this.saveFileDialog.FileName, MessageBoxIcon.Information);
                }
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

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion Control Events

        #endregion Methods
    }
}
