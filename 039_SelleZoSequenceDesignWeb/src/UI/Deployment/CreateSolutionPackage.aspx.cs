/*
 * Exports a solution as a deployment package through a two-page wizard: page 0 collects the
 * version name and comments, and page 1 reports the outcome. Page_Load registers client-side
 * variables and forwards the messages of asynchronous postback errors to the browser. When the
 * page validators pass, the export click runs ExportDetalis, which builds export definitions,
 * exports, stores the version record and keeps its id in ViewState. The click then switches page 1
 * to a success or error screen and advances the wizard. The log link streams the export log file
 * named in the clicked button's CommandArgument.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	using System;
	using System.Linq;
	using System.Text;
	using System.IO;
	using System.ServiceModel;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using SelleZo.Sequence.Deployment;
	using SelleZo.Sequence.Deployment.ComponentModel;
	using SelleZo.Sequence.Deployment.Dashboard.Runtime;
	using SelleZo.Sequence.Deployment.Solutions;
	using SelleZo.Sequence.Deployment.Solutions.Runtime;
	using SelleZo.Sequence.Options.Runtime;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Web.Security;

	/// <summary>
	/// 	CreateSolutionPackage.
	/// </summary>
	public class CreateSolutionPackage : DeploymentPage
	{
		protected UpdatePanel propertiesPanel;
		protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;
		protected WizardForm WizardForm;
		protected WizardTemplatedPage wizardTemplatedPage;

		#region DeploymentPage members
		protected override string GetPermissionViolationMessage()
		{
			return "You don't have sufficient permissions to create a new package of a solution.";
		}
		#endregion

		#region Events handling


		/// <summary>
		/// Raises the <see cref="Control.Load"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected void Page_Load(object sender, EventArgs e)
		{
			RegisterJavascriptVariables();
			ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
			// The handler is attached on every load, so an exception thrown during any partial
			// postback reaches the client through pageScriptManager_AsyncPostBackError.
			scriptManager.AsyncPostBackError += this.pageScriptManager_AsyncPostBackError;

		}

		private void pageScriptManager_AsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
		{
			// Send the error to the client:
			ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
			// Only the exception's Message is sent to the client, not its type or stack trace.
			scriptManager.AsyncPostBackErrorMessage = e.Exception.Message;
		}

	    protected void btnExport_OnClick(object sender, EventArgs e)
	    {
	        // IsValid is false when any page validator failed; in that case nothing is exported
	        // and the wizard stays on its current page.
	        if (IsValid)
	        {
	            try
	            {
	                ExportDetalis();
	                SuccessScreen();
	            }
	            catch (Exception ex)
	            {
	                // loop to the bottom of the exception stack
	                for (; ex.InnerException != null; ex = ex.InnerException)
	                {
	                }

	                // The loop above walks to the innermost exception, so the user sees the root
	                // cause's message instead of that of an outer wrapper.
	                ErrorScreen(ex.Message);
	            }
	            // The wizard advances whether the export succeeded or failed, so page 1 always
	            // shows whichever screen SuccessScreen or ErrorScreen just prepared.
	            this.WizardForm.ActivePageIndex++;
	        }
	    }

	    protected void btnBack_OnClick(object sender, EventArgs e)
	    {
	        // Back returns to the input page; ErrorScreen makes this button visible and
	        // SuccessScreen hides it.
	        this.WizardForm.ActivePageIndex--;
	    }

	    protected void lbtnDownloadLog_Click(object sender, EventArgs e)
	    {
	        byte[] packageBytes;
	        string contentType = "application/octet-stream";
	        // The CommandArgument is used as a file path; when no file exists there, the request
	        // ends with no download.
	        var logFileInfo = new FileInfo(((WizardButton) sender).CommandArgument);

	        if (logFileInfo.Exists)
	        {
	            packageBytes = File.ReadAllBytes(logFileInfo.FullName);
	            // The file name is URL-path-encoded before it goes into the content-disposition
	            // header.
	            string contentDisposition = string.Format("attachment;filename={0}", HttpUtility.UrlPathEncode(logFileInfo.Name));

	            Response.ClearHeaders();
	            Response.ClearContent();
	            Response.ContentType = contentType;
	            Response.AddHeader("content-disposition", contentDisposition);
	            Response.BinaryWrite(packageBytes);
	            // Response.End stops the page, so no page HTML is appended after the binary
	            // content; it does this by throwing ThreadAbortException.
	            Response.End();
	        }
	    }

	    #endregion

		#region private

		protected void ExportDetalis()
		{
			// The Guid constructor throws when the solutionId query value is missing or malformed,
			// and btnExport_OnClick then shows that error.
			var solutionId = new Guid(Request["solutionId"]);
			var solution = GetService<IWorkflowDefinitionService>().GetSolution(solutionId);
            var name = WizardForm.WizardPages[0].FindControl<TextBox>("txtName");
            var comments = WizardForm.WizardPages[0].FindControl<TextBox>("txtComments");
            var actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");
			// The version record takes the typed name and comments, the engine's current time, and
			// the current user's id and display name.
			var versionDetalis = new SolutionDeploymentVersion(name.Text, solutionId, solution.Name,
																comments.Text, string.Empty, Engine.GetEngineTime(),
																CurrentUser.UserId, CurrentUser.CurrentUserInfo.DisplayName);
            // The package file name is built from the solution id and the typed version
            // name, e.g. "WF_<solutionId>_Ver_v1.zip".
            string deploymentFolderPath = string.Format("WF_{0}_Ver_{1}.zip", solutionId, name.Text);
            // The physical path of the site's Shared Resources folder is passed with the package
            // file name to CreateExportDefinitions.
            string k2Path = Server.MapPath("~/Shared Resources");
			var solutionService = GetService<ISolutionDeploymentService>();
		    var exportDefinitions = (SolutionExportDefinition) solutionService.CreateExportDefinitions(deploymentFolderPath, k2Path, solutionId);
			// The log path is recorded before exporting, so the finally block below can offer the
			// log even when Export throws.
			actionStatus.ViewLogCommandArgument = exportDefinitions.LogFile;
			actionStatus.ElementName = solution.Name;
			try
			{
                var resultData = solutionService.Export(exportDefinitions);
				// The version is stored only after Export returns, and its id reaches ViewState
				// only when both calls succeed.
				solutionService.AddDeploymentVersion(versionDetalis, resultData, deploymentFolderPath);
				ViewState["versionId"] = versionDetalis.Id;
			}
			finally
			{
				// This runs on success and on failure; any exception still propagates to
				// btnExport_OnClick after the log link's visibility has been set.
				var logFile = new FileInfo(actionStatus.ViewLogCommandArgument);
				actionStatus.ShowViewLogLink = logFile.Exists;
			}
		}
		protected void ValidateVersionName(object source, ServerValidateEventArgs args)
	    {
	        // compare the typed name with the list of illegal file Name characters for the server OS


	        char[] invalidExportFileChars = Path.GetInvalidFileNameChars();
	        // The name starts out valid and fails on the first character that the server OS
	        // forbids in file names.
	        args.IsValid = true;
	        foreach (char chInvalidAlias in invalidExportFileChars)
	        {
	            if (args.Value.Contains(chInvalidAlias))
	            {
	                args.IsValid = false;
	                return;
	            }
	        }
	        // A semicolon is rejected as well, in addition to the OS-forbidden characters.
	        if (args.Value.Contains(';'))
	            args.IsValid = false;
	    }

		private void RegisterJavascriptVariables()
		{
			// The script block is written only on the first request, when ViewState holds no
			// versionId yet, so versionId is built from the null branch.
			if (this.IsPostBack == false)
			{
				StringBuilder zJavascriptBuilder = new StringBuilder();
				zJavascriptBuilder.Append("<script type=\"text/javascript\">\n<!--\n\t");
				zJavascriptBuilder.AppendFormat("var solutionId = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["solutionId"], false));
				zJavascriptBuilder.AppendFormat("var versionId = \"{0}\";\n", AntiXss.JavaScriptEncode(ViewState["versionId"] == null ? null : ViewState["versionId"].ToString(), false));
				zJavascriptBuilder.Append("//-->\n</script>\n");

				ScriptManager.RegisterClientScriptBlock(this, GetType(), "RegisterJavascriptVariables", zJavascriptBuilder.ToString(), false);
			}

			// The export and cancel buttons are registered with the client on every request,
			// postbacks included.
			var btnexport = WizardForm.WizardPages[0].FindControl<WizardButton>("btnExport");
			var btnCancel = WizardForm.WizardPages[0].FindControl<WizardButton>("WizardButtonCancel");
			ScriptManager manager = ScriptManager.GetCurrent(Page);
			manager.RegisterControlOnClient(btnexport);
			manager.RegisterControlOnClient(btnCancel);
		}

        private void SuccessScreen()
        {
            ActionStatus actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");
            this.WizardForm.WizardPages[1].Title = "Solution Export - Confirmation";
            actionStatus.DisplaySuccess();
            this.WizardForm.WizardPages[1].FindControl<Button>("btnBack").Visible = false;
        }

        private void ErrorScreen(string msg)
        {
            ActionStatus actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");
            this.WizardForm.WizardPages[1].Title = "Solution Export - Error";
            actionStatus.DisplayFailure(msg);
            this.WizardForm.WizardPages[1].FindControl<Button>("btnBack").Visible = true;
        }
		#endregion

		#region SequencePage
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// On the first, non-async request each page title is used as a format string, so a {0}
			// in it becomes the solution name.
			if (!IsPostBack && !IsAsync)
			{
				var workflowDefinitionService = GetService<IWorkflowDefinitionService>();
				var solutionId = new Guid(Request["solutionId"]);

				var solution = workflowDefinitionService.GetSolution(solutionId);

				foreach (var page in WizardForm.WizardPages)
				{
					page.Title = string.Format(page.Title, solution.Name);
				}
			}
		}

		#endregion

		protected void valUniqueName_ServerValidate(object source, ServerValidateEventArgs args)
		{
			var solutionDefinitionService = GetService<ISolutionDeploymentService>();
			Guid solutionId = new Guid(Request["solutionId"]);
			var deploymentVersion = solutionDefinitionService.GetDeploymentVersion(args.Value, solutionId);
			// The name is valid only when no deployment version with that name exists yet for this
			// solution.
			args.IsValid = deploymentVersion == null;
		}
	}
}
