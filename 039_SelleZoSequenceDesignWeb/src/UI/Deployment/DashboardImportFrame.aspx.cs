/*
 * Handles the upload of a dashboard package. A validator checks that the file has a .zip extension
 * and the MIME type expected for a zip. The upload handler saves the file under
 * Templates/VersionManagement/TempVersions with a Guid in its name and puts the saved path in the
 * hidden field hFilePath. The "not a zip" message is also emitted as a client-side variable.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Res = SelleZo.Sequence.Design.DesignRs;
using SelleZo.Sequence.Deployment.Dashboard;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Net;
using System.IO;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public partial class DashboardImportFrame : DeploymentPage
    {
        #region Membres
        #endregion

        #region Properties
        #endregion

        /// <summary>
        /// Overrides the base page's hook with the same denial text the import wizard page uses.
        /// </summary>
        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to import a dashboard package.";
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            string contentType = MimeTypes.GetContentType("DashboardPackage.zip");

            if (fileDashboardPackage.HasFile)
            {
                // Example: an upload named "pkg.zip" is saved as "pkg.zip_<guid>.zip" in that
                // folder. The Guid keeps uploads with the same name apart.
                string tempPath = Path.Combine(Path.Combine(Request.PhysicalApplicationPath, "Templates", "VersionManagement", "TempVersions"), string.Format("{0}_{1}.zip", fileDashboardPackage.FileName, Guid.NewGuid()));
                fileDashboardPackage.SaveAs(tempPath);
                // The saved server path goes back to the client in the hidden field.
                hFilePath.Value = tempPath;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Resets the validator's default message on every load, because the validate handler
            // may have switched it to the invalid-package text.
            cvalAttachment.ErrorMessage = DesignRs.ExNotAZipFile;
        }

        /// <summary>
        /// The extension check runs first. Example: "Pkg.ZIP" passes it, while "pkg.rar" fails with
        /// the not-a-zip message before the content type is checked.
        /// </summary>
        protected void cvalAttachment_ServerValidate(object source, ServerValidateEventArgs args)
        {
            string contentType = MimeTypes.GetContentType("DashboardPackage.zip");

            if(Path.GetExtension(fileDashboardPackage.FileName).Equals(".zip", StringComparison.InvariantCultureIgnoreCase) == false)
            {
                args.IsValid = false;
                cvalAttachment.ErrorMessage = DesignRs.ExNotAZipFile;
                return;
            } 

            // Compares the content type reported for the upload exactly against the type MimeTypes
            // gives for a .zip name.
            if (fileDashboardPackage.PostedFile.ContentType != contentType)
            {
                cvalAttachment.ErrorMessage = DesignRs.ExInvalidPackage;
                args.IsValid = false;
                return;
            }

            args.IsValid = true;
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Registers the message inside double quotes as a global JavaScript variable under the
            // key "Variables".
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "Variables", string.Format("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile), true);
        }
    }
}
