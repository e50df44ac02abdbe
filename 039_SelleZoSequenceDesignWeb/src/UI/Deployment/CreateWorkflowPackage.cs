using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    /// <summary>
    /// Wizard that exports a workflow as a zip package, records it as a deployment version and
    /// offers its log for download.
    /// </summary>
    public class CreateWorkflowPackage : BaseWorkflowDeploymentPage
    {
        protected UpdatePanel propertiesPanel;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage wizardTemplatedPage;

        /// <summary>
        /// Gets the permission violation message.
        /// </summary>
        /// <returns></returns>
        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to create a new package of a workflow.";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            RegisterJavascriptVariables();

            // Register for async exception messages
            ScriptManager.GetCurrent(this.Page).AsyncPostBackError += new EventHandler<AsyncPostBackErrorEventArgs>(pageScriptManager_AsyncPostBackError);
        }

        private void pageScriptManager_AsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
        {
            ScriptManager.GetCurrent(this.Page).AsyncPostBackErrorMessage = e.Exception.Message;
        }

        /// <summary>
        /// Handles the OnClick event of the btnExport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void btnExport_OnClick(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                try
                {
                    // Export Workflow
                    ExportDetalis();

                    SuccessScreen();
                }
                catch (Exception ex)
                {
                    while (ex.InnerException != null) ex = ex.InnerException;
                    ErrorScreen(ex.Message);
                }

                // Go to confirmation page
                WizardForm.ActivePageIndex++;
            }
        }

        /// <summary>
        /// Handles the OnClick event of the btnBack control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void btnBack_OnClick(object sender, EventArgs e)
        {
            WizardForm.ActivePageIndex--;
        }

        /// <summary>
        /// Handles the Click event of the lbtnDownloadLog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void lbtnDownloadLog_Click(object sender, EventArgs e)
        {
            byte[] readContent;
            string fileType = "application/octet-stream";
            WizardButton buttonClicked = (WizardButton)sender;
            // The file path comes from the button's CommandArgument, which holds the log path set
            // during export.
            FileInfo file = new FileInfo(buttonClicked.CommandArgument);

            if (file.Exists)
            {
                readContent = File.ReadAllBytes(file.FullName);
                string contentDisp = string.Format("attachment;filename={0}", System.Web.HttpUtility.UrlPathEncode(file.Name));
                Response.ClearHeaders();
                Response.ClearContent();
                Response.ContentType = fileType;
                Response.AddHeader("content-disposition", contentDisp);
                Response.BinaryWrite(readContent);
                // Response.End ends the request after the file bytes are sent, so no page markup
                // follows.
                Response.End();
            }
        }

        /// <summary>
        /// Exports the detalis.
        /// </summary>
        protected void ExportDetalis()
        {
            IDeploymentService service;
            Guid workflowId = this.WorkflowId;
            Workflow workflow = this.GetWorkflow();
            TextBox txtName = this.WizardForm.WizardPages[0].FindControl<TextBox>("txtName");
            TextBox txtComments = this.WizardForm.WizardPages[0].FindControl<TextBox>("txtComments");
            ActionStatus actionMessage = (ActionStatus)this.WizardForm.WizardPages[1].FindControl("actionStatus");
            DeploymentVersion version = new DeploymentVersion(txtName.Text, workflowId, workflow.Name, txtComments.Text,
                                                                string.Empty, Engine.GetEngineTime(), this.CurrentUser.UserId,
                                                                this.CurrentUser.CurrentUserInfo.DisplayName);
            // Example: workflow id abc and name v1 give "WF_abc_Ver_v1.zip". ValidateVersionName
            // keeps file-name-invalid characters out of this name.
            string packageName = string.Format("WF_{0}_Ver_{1}.zip", this.Request["workflowId"], txtName.Text);
            string serverPath = this.Server.MapPath("~/Shared Resources");

            service = GetService<IDeploymentService>();

            // Creating the definitions fixes the log file path before the export runs, so the log
            // link can be offered even if the export fails.
            ExportDefinitions exportDefinitions = (ExportDefinitions)service.CreateExportDefinitions(packageName, serverPath, workflowId);
            actionMessage.ViewLogCommandArgument = exportDefinitions.LogFile;
            actionMessage.ElementName = workflow.Name;

            try
            {
                byte[] workflowPackage = service.Export(exportDefinitions);
                service.AddDeploymentVersion(version, workflowPackage, packageName);
                // Stored in view state so RegisterJavascriptVariables can write it out. That
                // method writes it only when the request is not a postback.
                ViewState["versionId"] = version.Id;
            }
            finally
            {
                FileInfo file = new FileInfo(actionMessage.ViewLogCommandArgument);
                // Runs even if the export throws, so a failed export still offers its log when one
                // was written.
                actionMessage.ShowViewLogLink = file.Exists;
            }
        }

        /// <summary>
        /// Validates the name of the version.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="args">The <see cref="ServerValidateEventArgs"/> instance containing the event data.</param>
        protected void ValidateVersionName(Object source, ServerValidateEventArgs args)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            args.IsValid = true;
            foreach (char c in invalidChars)
            {
                if (args.Value.Contains(c))
                {
                    args.IsValid = false;
                    break;
                }
            }
            // A semicolon is rejected on top of the file-name-invalid characters.
            if (args.Value.Contains(';'))
            {
                args.IsValid = false;
            }
        }

        /// <summary>
        /// Registers the javascript variables.
        /// </summary>
        private void RegisterJavascriptVariables()
        {
            if (!IsPostBack)
            {
                StringBuilder script = new StringBuilder();

                script.Append("<script type=\"text/javascript\">\n<!--\n\t");
                script.AppendFormat("var workflowId = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["workflowId"], false));
                script.AppendFormat("var versionId = \"{0}\";\n", AntiXss.JavaScriptEncode(ViewState["versionId"]?.ToString(), false));
                script.Append("//-->\n</script>\n");
                // Unlike the base page, the script key here is this page's type, and both values
                // are encoded because they come from the request or view state.
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "RegisterJavascriptVariables", script.ToString(), false);
            }

            var buttonExport = this.WizardForm.WizardPages[0].FindControl<WizardButton>("btnExport");
            var buttonCancel = this.WizardForm.WizardPages[0].FindControl<WizardButton>("WizardButtonCancel");

            var sm = ScriptManager.GetCurrent(Page);
            // Buttons are registered on every request, not only the first.
            sm.RegisterControlOnClient(buttonExport);
            sm.RegisterControlOnClient(buttonCancel);            
        }

        /// <summary>
        /// Displays the completion of the export process.
        /// </summary>
        private void SuccessScreen()
        {
            ActionStatus actionMessage = (ActionStatus)this.WizardForm.WizardPages[1].FindControl("actionStatus");
            this.WizardForm.WizardPages[1].Title = "Workflow Export - Confirmation";
            actionMessage.DisplaySuccess();
            /*Remove the Back Button*/
            this.WizardForm.WizardPages[1].FindControl<Button>("btnBack").Visible = false;
        }

        /// <summary>
        /// Displays an error screen when the export process fails
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private void ErrorScreen(string msg)
        {
            ActionStatus actionMessage = (ActionStatus)this.WizardForm.WizardPages[1].FindControl("actionStatus");
            this.WizardForm.WizardPages[1].Title = "Workflow Export - Error";
            actionMessage.DisplayFailure(msg);
            this.WizardForm.WizardPages[1].FindControl<Button>("btnBack").Visible = true;
        }

        /// <summary>
        /// Raises the <see cref="E:PreRender"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            WizardButton wizardPageOneCancel = this.WizardForm.WizardPages[0].FindControl<WizardButton>("WizardButtonCancel");
            WizardButton wizardPageTwoFinish = this.WizardForm.WizardPages[1].FindControl<WizardButton>("WizardButtonFinish");
            Guid workflowId = new Guid(this.Request["workflowId"]);

            if (!IsPostBack && !IsAsync)
            {
                Workflow workflow = GetWorkflow();
                // Set the wizard name page title
                foreach (WizardPage page in this.WizardForm.WizardPages)
                {
                    page.Title = string.Format(page.Title, workflow.Name);
                }

            }
        }

        /// <summary>
        /// Valids the unique name_ server validate.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="args">The <see cref="ServerValidateEventArgs"/> instance containing the event data.</param>
        protected void valUniqueName_ServerValidate(object source, ServerValidateEventArgs args)
        {
            IDeploymentServiceInternal service = GetService<IDeploymentServiceInternal>();
            Guid workflowId = new Guid(this.Request["workflowId"]);
            DeploymentVersion existentVersion = service.GetDeploymentVersion(args.Value, workflowId);
            // A version name may be used only once per workflow. The lookup uses the value as
            // typed.
            args.IsValid = existentVersion == null;
        }
    }
}
