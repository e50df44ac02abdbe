/*
 * Lists the stored deployment versions of the workflow named by the workflowId query value, and
 * handles downloading and deleting them. On first load the version grid is bound from the
 * deployment service. Each data row is filled in the item-bound handler, and the item-command
 * handler later parses the command arguments set there. Every render also publishes workflowId as
 * a script variable, and the first non-async render gives the grid the workflow's name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
	public partial class VersionManagement
		: BaseWorkflowDeploymentPage
	{
		protected override string GetPermissionViolationMessage()
		{
			return "You don't have sufficient permissions to manage workflow versions.";
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				FillExistingPackages();
			}
		}

		protected void FillExistingPackages()
		{
			try
			{
				// A missing or malformed workflowId makes the Guid constructor throw; the catch
				// below logs it and leaves the grid unbound.
				var workflowId = new Guid(Request["workflowId"]);
				var deploymentService = GetService<IDeploymentService>();
				var versionManagementCtrl = WizardForm.ActivePage.FindControl<VersionManagementControl>("versionManagementControl");

				versionManagementCtrl.CreatePackageUrl = string.Format("CreateWorkflowPackage.aspx?workflowId={0}&versionmanagement=1", AntiXss.UrlEncode(Request["workflowId"]));
				versionManagementCtrl.DataSource = deploymentService.GetDeploymentVersions(workflowId);
				versionManagementCtrl.DataBind();
			}
			catch(Exception ex)
			{
				DiagnosticUtility.EventLog.LogError(ex.Message,ex);
			}
		}

		private void RegisterJavascriptVariables()
		{
			var script = new System.Text.StringBuilder();
			script.Append("<script type=\"text/javascript\">\n<!--\n\t");
			script.AppendFormat("var workflowId = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["workflowId"], false));
			script.Append("//-->\n</script>\n");

			ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "variables", script.ToString(), false);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			RegisterJavascriptVariables();

			// Runs only on the first full page request, not on postbacks or async postbacks.
			if (!IsPostBack && !IsAsync)
			{
				var workflow = GetWorkflow();
				var versionManagementCtrl = WizardForm.ActivePage.FindControl<VersionManagementControl>("versionManagementControl");

				versionManagementCtrl.ElementName = string.Format("{0}", workflow.Name);
				versionManagementCtrl.ElementType = "\" workflow";
			}
		}

		protected void versionManagementControl_ItemDataBound(object sender, GridItemEventArgs e)
		{
			// Only data rows are filled; header, footer and other grid items are skipped.
			if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
			{
				var item = (GridDataItem)e.Item;
				var versionInfo = (DeploymentVersion)item.DataItem;
				
				item.Style["cursor"] = "pointer";

				var lblName = (Label)item.FindControl("lblName");
				var lblComments = (Label)item.FindControl("lblComments");
				var lblArchivedBy = (Label)item.FindControl("lblArchivedBy");
				var lblStoredDate = (Label)item.FindControl("lblStoredDate");

				var lbtnDownload = item.FindControl<LinkButton>("lbtnDownload");
				var lbtnRestore = item.FindControl<LinkButton>("lbtnRestore");
                var ibtnDeleteButton = item.FindControl<ImageButton>("ibtnDeleteButton");

				var versionManagementCtrl = WizardForm.ActivePage.FindControl<VersionManagementControl>("versionManagementControl");

				// Visible text is HTML-encoded, while tooltips keep the raw values.
				lblName.Text = AntiXss.HtmlEncode(versionInfo.Name);
				lblName.ToolTip = versionInfo.Name;
				lblComments.Text = AntiXss.HtmlEncode(versionInfo.Comments);
				lblComments.ToolTip = versionInfo.Comments;
				lblStoredDate.Text = AntiXss.HtmlEncode(ConvertDateToString(versionInfo.StoredAt));
				lblArchivedBy.Text = AntiXss.HtmlEncode(versionInfo.UserDisplayName);

				// Download and restore arguments take the form "id;rowIndex", for example "42;3";
				// delete gets the id alone.
				lbtnDownload.CommandArgument = versionInfo.Id + ";" + item.ItemIndex;
				lbtnRestore.CommandArgument = versionInfo.Id + ";" + item.ItemIndex;
				ibtnDeleteButton.CommandArgument = versionInfo.Id.ToString();

				// Builds the restore URL for this workflow and version and hands it to the
				// control's client-click script.
				var url = string.Format("RestoreFromDatabase.aspx?importType=RestoreFrom&workflowId={0}&versionId={1}", AntiXss.UrlEncode(Request["workflowId"]), versionInfo.Id);
				lbtnRestore.OnClientClick = versionManagementCtrl.GetRestoreVersionClientClick(url);

				// Selects the row that matches the versionId query value, if there is one.
				if (Request["versionId"] == versionInfo.Id.ToString())
				{
					item.Selected = true;
				}
			}
		}

		protected void versionManagementControl_ItemCommand(object sender, GridCommandEventArgs e)
		{
			var versionManagementCtrl = WizardForm.ActivePage.FindControl<VersionManagementControl>("versionManagementControl");

			if (e.CommandName == "DeleteVersion")
			{
				var versionId = 0;
				Convert.ToInt32(e.CommandArgument);
				int.TryParse(e.CommandArgument.ToString(), out versionId);

				// After a successful delete the grid is rebound from the service; a failure is
				// logged and the rebind is skipped.
				try
				{
					this.GetService<IDeploymentService>().DeleteDeploymentVersion(versionId);
					FillExistingPackages();
				}
				catch (Exception ex)
				{
					DiagnosticUtility.EventLog.LogError(ex.Message, ex);
				}
			}
			
			if (e.CommandName == "DownloadVersion")
			{
				// For example, "42;3" yields version 42 and row 3, and that row's name label
				// supplies the file name.
				var ids = e.CommandArgument.ToString().Split(';');
				var versionId = 0;
				var itemIndex = 0;

				string contentType = null;

				int.TryParse(ids[0], out versionId);
				int.TryParse(ids[1], out itemIndex);

				try
				{
					var deploymentService = this.GetService<IDeploymentService>();
					var workflow = GetWorkflow();
					var fileData = deploymentService.GetDeploymentVersionPackage(versionId, out contentType);
					var lblName = versionManagementCtrl.Items[itemIndex].FindControl<Label>("lblName");
					// The label text was HTML-encoded at binding, so it is decoded before being
					// escaped. For example, workflow "Order Flow" and version "v2" give
					// filename=Order%20Flow-v2.zip.
					var fileName = string.Format("attachment;filename={0}-{1}.zip", Uri.EscapeDataString(workflow.Name), Uri.EscapeDataString(Server.HtmlDecode(lblName.Text)));

					Response.ClearHeaders();
					Response.ClearContent();
					Response.ContentType = contentType;
					Response.AddHeader("content-disposition", fileName);
					Response.BinaryWrite(fileData);
					// Response.End ends the request by raising ThreadAbortException, which the
					// empty catch below lets pass without logging.
					Response.End();
				}
				catch (System.Threading.ThreadAbortException)
				{
				}
				catch (Exception ex)
				{
					DiagnosticUtility.EventLog.LogError(ex.Message, ex);
				}
			}
		}
	}
}
