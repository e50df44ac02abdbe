/*
 * Lists the stored deployment versions of the solution named by the solutionId request value, and
 * handles downloading and deleting them. On first load FillExistingPackages binds the versions
 * into the VersionManagementControl on the wizard's active page. PreRender writes solutionId into
 * a client variable and, on first non-async requests, shows the solution name. Each bound row gets
 * encoded labels, command arguments built from the version id, and a client click that opens a
 * restore window. ItemCommand deletes a version and rebinds, or streams its package as a zip
 * attachment.
 */
using System;
using System.Text;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Deployment.Solutions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	public partial class SolutionVersionManagement : DeploymentPage
	{
		protected override string GetPermissionViolationMessage()
		{
			return "You don't have sufficient permissions to manage solution versions.";
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// Binding happens only on the first request. After a delete, the list is rebound
			// explicitly.
			if (!IsPostBack)
			{
				FillExistingPackages();
			}
		}

		protected void FillExistingPackages()
		{
			try
			{
				// A missing or malformed solutionId makes the Guid constructor throw. The error is
				// logged below and the grid stays unbound.
				Guid solutionId = new Guid(Request["solutionId"]);
				ISolutionDeploymentService service = GetService<ISolutionDeploymentService>();
                VersionManagementControl versionManagementControl = WizardForm.ActivePage.FindControl<VersionManagementControl>("versionManagementControl");
                // The raw solutionId is URL-encoded into the link opened by the control's
                // create-package button.
                versionManagementControl.CreatePackageUrl = string.Format("CreateSolutionPackage.aspx?solutionId={0}&solutionversionmanagement=1", AntiXss.UrlEncode(Request["solutionId"]));
				versionManagementControl.DataSource = service.GetDeploymentVersions(solutionId);
				versionManagementControl.DataBind();
			}
			catch (Exception ex)
			{
				// Errors are only written to the event log, and the user sees no message.
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
			}
		}

        private void RegisterJavascriptVariables()
        {
            StringBuilder scriptBuilder = new StringBuilder();
            scriptBuilder.Append("<script type=\"text/javascript\">\n<!--\n\t");
            // The id is encoded for a JavaScript string before being written as the global
            // solutionId variable.
            scriptBuilder.AppendFormat("var solutionId = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["solutionId"], false));
            scriptBuilder.Append("//-->\n</script>\n");
            ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "variables", scriptBuilder.ToString(), false);
        }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

            RegisterJavascriptVariables();

			// The name and type are set only on the first non-async request. On later postbacks
			// the labels keep the text they already hold.
			if (!IsPostBack && !IsAsync)
			{
                IWorkflowDefinitionService service = GetService<IWorkflowDefinitionService>();
				Solution solution = service.GetSolution(new Guid(Request["solutionId"]));
                VersionManagementControl versionManagementControl = WizardForm.ActivePage.FindControl<VersionManagementControl>("versionManagementControl");
                versionManagementControl.ElementName = string.Format("{0}", solution.Name);
                versionManagementControl.ElementType = "\" solution";
			}
		}

		protected void versionManagementControl_ItemDataBound(object sender, GridItemEventArgs e)
		{
			// Only data rows are filled; header and footer rows pass through untouched.
			if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
			{
				GridDataItem gridItem = (GridDataItem)e.Item;
				SolutionDeploymentVersion availableVersion = (SolutionDeploymentVersion)gridItem.DataItem;
				gridItem.Style["cursor"] = "pointer";
				Label lbl = (Label)gridItem.FindControl("lblName");
				Label lblDescription = (Label)gridItem.FindControl("lblComments");
                Label lblArchivedBy = (Label)gridItem.FindControl("lblArchivedBy");
				Label lblStoredDate = (Label)gridItem.FindControl("lblStoredDate");
				LinkButton lbtnDownload = gridItem.FindControl<LinkButton>("lbtnDownload");
				LinkButton lbtnRestore = gridItem.FindControl<LinkButton>("lbtnRestore");
				ImageButton imgbtn = gridItem.FindControl<ImageButton>("ibtnDeleteButton");
                VersionManagementControl versionManagementControl = WizardForm.ActivePage.FindControl<VersionManagementControl>("versionManagementControl");

				lbl.Text = AntiXss.HtmlEncode(availableVersion.Name);
				lbl.ToolTip = availableVersion.Name;
				lblDescription.Text = AntiXss.HtmlEncode(availableVersion.Comments);
				lblDescription.ToolTip = availableVersion.Comments;
				lblStoredDate.Text = AntiXss.HtmlEncode(ConvertDateToString(availableVersion.StoredAt));
                lblArchivedBy.Text = AntiXss.HtmlEncode(availableVersion.UserDisplayName);

				// Download and restore arguments hold "id;rowIndex", for example "42;3". The row
				// index lets ItemCommand read the version name from that row.
				lbtnDownload.CommandArgument = availableVersion.Id + ";" + gridItem.ItemIndex;
				lbtnRestore.CommandArgument = availableVersion.Id + ";" + gridItem.ItemIndex;

				// Deleting needs only the version id.
				imgbtn.CommandArgument = availableVersion.Id.ToString();

				String url = String.Format("RestoreSolutionFromDatabase.aspx?importType=RestoreFrom&solutionId={0}&versionId={1}",
					Request["solutionId"],
					availableVersion.Id);

                lbtnRestore.OnClientClick = versionManagementControl.GetRestoreVersionClientClick(url);

				// A row is preselected when the request's versionId equals this version's id.
				if (Request["versionId"] == availableVersion.Id.ToString())
				{
					gridItem.Selected = true;
				}
			}
		}

		protected void versionManagementControl_ItemCommand(object sender, GridCommandEventArgs e)
		{
			if (e.CommandName == "DeleteVersion")
			{
				int id = 0;
				Convert.ToInt32(e.CommandArgument);
				// If the argument is not numeric, id stays 0 and is passed to the delete call as
				// it is.
				int.TryParse(e.CommandArgument.ToString(), out id);
				try
				{
					ISolutionDeploymentService service = GetService<ISolutionDeploymentService>();
					service.DeleteDeploymentVersion(id);
					// Rebinds so the deleted version disappears from the grid.
					FillExistingPackages();
				}
				catch (Exception ex)
				{
					DiagnosticUtility.EventLog.LogError(ex.Message, ex);
				}
			}
			if (e.CommandName == "DownloadVersion")
			{
				// Splitting "42;3" gives version id 42 and row index 3.
				string[] arg = e.CommandArgument.ToString().Split(';');
				int id = 0;
				int item = 0;
				string mimeType = null;
				int.TryParse(arg[0], out id);
				int.TryParse(arg[1], out item);
				try
				{
					ISolutionDeploymentService service = GetService<ISolutionDeploymentService>();
					IWorkflowDefinitionService definitionService = GetService<IWorkflowDefinitionService>();
					Solution solution = definitionService.GetSolution(new Guid(Request["solutionId"]));
					byte[] src = service.GetDeploymentVersionPackage(id, out mimeType);
                    VersionManagementControl versionManagementControl = WizardForm.ActivePage.FindControl<VersionManagementControl>("versionManagementControl");
                    // The version name is read back from the row's label. HtmlDecode undoes the
                    // encoding applied in ItemDataBound before the name is escaped for the file
                    // name. A solution "My Sol" and version "v1" give "My%20Sol-v1.zip".
                    Label lbl = UIExtensions.FindControl<Label>(versionManagementControl.Items[item], "lblName");

					string disposition = String.Format(
						"attachment;filename={0}-{1}.zip",
						Uri.EscapeDataString(solution.Name),
						Uri.EscapeDataString(Server.HtmlDecode(lbl.Text)));

					Response.ClearHeaders();
					Response.ClearContent();
					Response.ContentType = mimeType;
					Response.AddHeader("content-disposition", disposition);
					Response.BinaryWrite(src);
					// Response.End throws ThreadAbortException to stop the page after the package
					// is written. That exception is caught and ignored so it is not logged as an
					// error.
					Response.End();
				}
				catch (System.Threading.ThreadAbortException)
				{ }
				catch (Exception ex)
				{
					DiagnosticUtility.EventLog.LogError(ex.Message, ex);
				}
			}
		}
	}
}
