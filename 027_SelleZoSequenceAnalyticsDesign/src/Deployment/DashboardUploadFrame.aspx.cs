/*
 * Accepts one zip package through a file upload control and checks it in a custom server
 * validator, first by extension and then by posted content type. It saves the file under the
 * application's Templates/VersionManagement/TempVersions folder with a unique name, then puts the
 * full saved path in a hidden field for the surrounding page to read. The not-a-zip message is
 * sent to client script at pre-init and set on the validator at load, so client and server start
 * with the same text.
 */
namespace SelleZo.Sequence.Analytics.Design.Deployment
{
	using System;
	using System.IO;
	using Security;
    using SelleZo.Sequence.Design.Web.UI.Deployment;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Net;
    using SelleZo.Sequence.Design;
	using SelleZo.Sequence.Web;

    public partial class DashboardImportFrame : DeploymentPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
		}

		protected void btnUpload_Click(object sender, EventArgs e)
		{
			string contentType = MimeTypes.GetContentType("DashboardPackage.zip");

            // Validation is run explicitly here, so cvalAttachment_ServerValidate has already set
            // IsValid when the next check reads it.
            cvalAttachment.Validate();

            if (cvalAttachment.IsValid && fileDashboardPackage.HasFile)
            {
                // Appending a new Guid keeps names unique, e.g. "pkg.zip" is saved as
                // "pkg.zip_<guid>.zip", so two uploads with one name don't overwrite each other.
                string path = Path.Combine(
                    Path.Combine(Request.PhysicalApplicationPath, "Templates", "VersionManagement", "TempVersions"),
                        string.Format("{0}_{1}.zip", fileDashboardPackage.FileName, Guid.NewGuid()));

                fileDashboardPackage.SaveAs(path);

                // The hidden field is only filled after a successful save; on a failed check it
                // keeps its earlier value.
                hFilePath.Value = path;
            }
        }
		
        protected override void OnLoad(EventArgs e)
        {
			base.OnLoad(e);
            cvalAttachment.ErrorMessage = DesignRs.ExNotAZipFile;
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            ClientScript.RegisterClientScriptBlock(typeof(Page), "Variables", string.Format("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile), true);
        }

		protected override string GetPermissionViolationMessage()
		{
			return "You don't have sufficient permissions to import a dashboard package.";
		}
		
		/// <summary>
		/// The extension test (any case of ".zip") comes first, and each failure sets its own
		/// message before returning, so an upload named wrongly reports the not-a-zip text rather
		/// than the invalid-package text.
		/// </summary>
		protected void cvalAttachment_ServerValidate(object source, ServerValidateEventArgs args)
        {
            string contentType = MimeTypes.GetContentType("DashboardPackage.zip");

            if (!Path.GetExtension(fileDashboardPackage.FileName).Equals(".zip", StringComparison.InvariantCultureIgnoreCase))
            {
                args.IsValid = false;
                cvalAttachment.ErrorMessage = DesignRs.ExNotAZipFile;
                return;
            }
            else if (fileDashboardPackage.PostedFile.ContentType != contentType)
            {
                cvalAttachment.ErrorMessage = DesignRs.ExInvalidPackage;
                args.IsValid = false;
                return;
            }

            args.IsValid = true;
        }
    }
}
