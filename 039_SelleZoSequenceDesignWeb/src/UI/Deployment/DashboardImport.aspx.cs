/*
 * Runs a two-page dashboard import wizard: page 0 takes a package path and an overwrite choice,
 * and page 1 shows the result. On import, a package file from the upload folder is read into
 * memory. The dashboard deployment service turns it into an import definition aimed at the site's
 * Shared Resources folder and runs it. The wizard then moves to page 1 showing success or failure.
 * Back returns to page 0, and before each render three page-0 buttons are registered with the
 * script manager.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Deployment.Dashboard;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using System.IO;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public partial class DashboardImport : DeploymentPage
    {
        /// <summary>
        /// Supplies the text used when the user lacks the permission this page requires.
        /// </summary>
        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to import a dashboard package.";
        }

        /// <summary>
        /// Handles the Click event of the btnImport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnImport_Click(object sender, EventArgs e)
        {
            TextBox txtFilePath = WizardForm.WizardPages[0].FindControl<TextBox>("txtFilePath");
            CheckBox chkOverwrite = WizardForm.WizardPages[0].FindControl<CheckBox>("chkOverwrite");
            // The trailing separator is trimmed and re-added so the prefix check below matches
            // only paths inside TempVersions; a path under a sibling such as TempVersions2 fails
            // the match.
            string uploadFolder = Path.GetFullPath(Path.Combine(Request.PhysicalApplicationPath, "Templates", "VersionManagement", "TempVersions")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

            // Only a package that the upload frame kept in its folder is read, and then deleted.
            if (File.Exists(txtFilePath.Text) && Path.GetFullPath(txtFilePath.Text).StartsWith(uploadFolder, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    byte[] packageBuffer = File.ReadAllBytes(txtFilePath.Text);

                    string targetDir = Page.Server.MapPath("~/Shared Resources");

                    IDashboardDeploymentService service = Engine.GetService<IDashboardDeploymentService>();

                    // The overwrite checkbox and the target directory are passed into the
                    // definition, so they must be read before Import runs.
                    DashboardDeploymentDefinition definition = service.CreateImportDefinitions(packageBuffer, chkOverwrite.Checked, targetDir);
                    service.Import(definition);
                    SuccessScreen();
                }
                catch (Exception ex)
                {
                    // Any exception from reading, building or importing skips SuccessScreen, and
                    // only its message reaches the failure display on page 1.
                    ErrorScreen(ex.Message);
                }
                finally
                {
                    // The temporary package is deleted whether the import succeeded or failed, so
                    // retrying after a failure needs a fresh upload.
                    File.Delete(txtFilePath.Text);
                }

                // Page 1 is shown in both outcomes; a path that fails the check above leaves the
                // wizard on page 0 with no message.
                WizardForm.ActivePageIndex = 1;
            }
        }

        /// <summary>
        /// Handles the Click event of the btnBack control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnBack_Click(object sender, EventArgs e)
        {
            WizardForm.ActivePageIndex = 0;
        }


        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            // Called during PreRender, so the registration happens on every request after the
            // click handlers have run.
            RegisterJavascriptVariables();
        }

        private void RegisterJavascriptVariables()
        {
            WizardButton btnImportHidden = WizardForm.WizardPages[0].FindControl<WizardButton>("btnImportHidden");
            WizardButton btnImport = WizardForm.WizardPages[0].FindControl<WizardButton>("btnImport");
            WizardButton btnCancel = WizardForm.WizardPages[0].FindControl<WizardButton>("btnCancel");

            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            scriptManager.RegisterControlOnClient(btnImportHidden);
            scriptManager.RegisterControlOnClient(btnImport);
            scriptManager.RegisterControlOnClient(btnCancel);
        }

        private void SuccessScreen()
        {
            ActionStatus actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");
            actionStatus.DisplaySuccess();

            Button btnBack = WizardForm.WizardPages[1].FindControl<Button>("btnBack");
            // Hiding Back after success means only a failed import offers a way back to page 0.
            btnBack.Visible = false;
        }

        private void ErrorScreen(string msg)
        {
            ActionStatus actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");

            actionStatus.DisplayFailure(msg);
        }

    }
}
