/*
 * Lists the saved versions of a data stream in a grid inside VersionManagementControl and handles
 * restore, download and delete for each row. Page_Load binds the list on the first request, and
 * the grid's NeedDataSource event re-supplies it when the grid rebinds itself. Item binding fills
 * the labels, command arguments and restore links. The item command handler deletes a version and
 * rebinds, or streams a version's package as a zip download.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Design.Web.UI.Deployment;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using SelleZo.Sequence.Deployment;
	using SelleZo.Sequence.Deployment.Analytics;
	using SelleZo.Sequence.Diagnostics;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Web.Security;
	using Sequence;
	using Sequence.Utility;
	using System.Text;
	using SelleZo.Sequence.DataStreams.Runtime;
	using SelleZo.Sequence.DataStreams;

	public class DataStreamVersionManagement : DataStreamDeploymentPage
	{
		protected WizardForm WizardForm;

		#region SequenceUserControl members
		protected override string GetPermissionViolationMessage()
		{
			return "You don't have sufficient permissions to manage dashboard suite versions.";
		}

		#endregion


		/// <summary>
		/// The NeedDataSource handler is attached here, on every request, so it is in place before
		/// the grid raises its events on a postback.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			var VersionManagementControl = WizardForm.ActivePage.FindControl<VersionManagementControl>("VersionManagementControl");
			var grid = VersionManagementControl.FindControl<SelleZo.Rad.Web.UI.RadGrid>("rgVersions");
			grid.NeedDataSource += OnVersionsGridNeedDataSource;

		}

		private void OnVersionsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
		{
			// With needDataSource true only DataSource is set, and the grid binds itself.
			FillExistingPackages(true);
		}
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				FillExistingPackages();
			}
		}
		protected void FillExistingPackages(bool needDataSource = false)
		{
			try
			{
				var dataStreamId = new Guid(Request["dataStreamId"]);
				var deploymentService = GetService<IDataStreamDeploymentService>();
				var packageManagementControl = WizardForm.ActivePage.FindControl<VersionManagementControl>("VersionManagementControl");
                // The create-package link carries datastreamversionmanagement=1 along with the
                // encoded data stream id.
                packageManagementControl.CreatePackageUrl = string.Format("CreateDataStreamPackage.aspx?dataStreamId={0}&datastreamversionmanagement=1", AntiXss.UrlEncode(Request["dataStreamId"]));

				packageManagementControl.DataSource = deploymentService.GetDeploymentVersions(dataStreamId);
				if (!needDataSource)
					packageManagementControl.DataBind();
			}
			catch (Exception ex)
			{
				// A failure while loading versions is logged and the grid keeps whatever it had
				// before.
				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
			}
		}

		private void RegisterJavascriptVariables()
		{
			StringBuilder zJavascriptBuilder = new StringBuilder();
			zJavascriptBuilder.Append("<script type=\"text/javascript\">\n<!--\n\t");
			zJavascriptBuilder.AppendFormat("var dataStreamId = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["dataStreamId"], false));
			zJavascriptBuilder.Append("//-->\n</script>\n");
			// The dataStreamId variable is registered under the key "variables" on every
			// PreRender.
			ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "variables", zJavascriptBuilder.ToString(), false);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RegisterJavascriptVariables();
			if (!IsPostBack && !IsAsync)
			{
				var dataStreamDefinitionService = GetService<IDataStreamDefinitionService>();
				var dataStreamId = new Guid(Request["dataStreamId"]);

				var dataStream = dataStreamDefinitionService.GetDataStream(dataStreamId);
				var ctrl = WizardForm.ActivePage.FindControl<VersionManagementControl>("VersionManagementControl");
				ctrl.ElementName = string.Format("{0}", dataStream.Name);
				// The element name and type for the control are set only on the first, non-async
				// request.
				ctrl.ElementType = @""" dashboard suite";
			}
		}
		protected void OnVersionManagementControlItemDataBound(object sender, GridItemEventArgs e)
		{
			switch (e.Item.ItemType)
			{
				case GridItemType.Item:
				case GridItemType.AlternatingItem:
					var item = (GridDataItem)e.Item;
					var packageData = (DataStreamDeploymentVersion)item.DataItem;
					// The cursor style marks the row as clickable.
					item.Style["cursor"] = "pointer";

					var lblName = (Label)item.FindControl("lblName");
					var lblComments = (Label)item.FindControl("lblComments");
					var lblArchivedby = (Label)item.FindControl("lblArchivedBy");
					var lblStoreddate = (Label)item.FindControl("lblStoredDate");

					var lbtnDownload = item.FindControl<LinkButton>("lbtnDownload");
					var lbtnRestore = item.FindControl<LinkButton>("lbtnRestore");
					var ibtnDeleteButton = item.FindControl<ImageButton>("ibtnDeleteButton");

					var control = WizardForm.ActivePage.FindControl<VersionManagementControl>("VersionManagementControl");

					// The label text is HTML-encoded, while the tooltip keeps the raw value.
					lblName.Text = AntiXss.HtmlEncode(packageData.Name);
					lblName.ToolTip = packageData.Name;

					lblComments.Text = AntiXss.HtmlEncode(packageData.Comments);
					lblComments.ToolTip = packageData.Comments;
					lblStoreddate.Text = AntiXss.HtmlEncode(ConvertDateToString(packageData.StoredAt));

					lblArchivedby.Text = AntiXss.HtmlEncode(packageData.UserDisplayName);
					// The argument has the form "id;rowIndex", for example "42;3" for version 42
					// bound in the fourth row, and DownloadVersion uses the index to find the
					// row's name label.
					lbtnDownload.CommandArgument = packageData.Id + ";" + item.ItemIndex;
					lbtnRestore.CommandArgument = packageData.Id + ";" + item.ItemIndex;
					// Delete needs only the version id.
					ibtnDeleteButton.CommandArgument = packageData.Id.ToString();
					var urlRestore = "RestoreDataStreamFromDatabase.aspx?importType=RestoreFrom&dataStreamId="+ AntiXss.UrlEncode(Request["dataStreamId"]) + "&versionId=" + packageData.Id;
					lbtnRestore.OnClientClick = control.GetRestoreVersionClientClick(urlRestore);

					// The row for the versionId in the query string, if any, is shown selected.
					if (Request["versionId"] == packageData.Id.ToString())
						item.Selected = true;
					break;
			}
		}

		protected void OnVersionManagementControlItemCommand(object sender, GridCommandEventArgs e)
		{
			var vControl = WizardForm.ActivePage.FindControl<VersionManagementControl>("VersionManagementControl");
			if (e.CommandName == "DeleteVersion")
			{
				int versionId = 0;
				Convert.ToInt32(e.CommandArgument);
				// versionId stays 0 when the argument does not parse.
				int.TryParse(e.CommandArgument.ToString(), out versionId);
				try
				{
					var deploymentService = GetService<IDataStreamDeploymentService>();
					deploymentService.DeleteDeploymentVersion(versionId);
					// After a delete the list is reloaded and rebound explicitly.
					FillExistingPackages();

				}
				catch (Exception ex)
				{
					DiagnosticUtility.EventLog.LogError(ex.Message, ex);
				}
			}
			if (e.CommandName == "DownloadVersion")
			{
				var args = e.CommandArgument.ToString().Split(';');
				int versionId = 0;
				int ctrlItemIndex = 0;
				string contentType = null;
				// With "42;3", versionId becomes 42 and ctrlItemIndex becomes 3; a value that does
				// not parse leaves 0.
				int.TryParse(args[0], out versionId);
				int.TryParse(args[1], out ctrlItemIndex);
				try
				{
					var deploymentService = GetService<IDataStreamDeploymentService>();
					var service = GetService<IDataStreamDefinitionService>();
					var stream = service.GetDataStream(new Guid(Request["dataStreamId"]));
					byte[] packageBytes = deploymentService.GetDeploymentVersionPackage(versionId, out contentType);
					var name = vControl.Items[ctrlItemIndex].FindControl<Label>("lblName");
					// The download is named "<stream>-<version>.zip"; the label text was
					// HTML-encoded at bind time, so it is decoded before being escaped for the
					// header.
					string contentDisposition = string.Format("attachment;filename={0}-{1}.zip", Uri.EscapeDataString(stream.Name), Uri.EscapeDataString(Server.HtmlDecode(name.Text)));
					Response.ClearHeaders();
					Response.ClearContent();
					Response.ContentType = contentType;
					Response.AddHeader("content-disposition", contentDisposition);
					Response.BinaryWrite(packageBytes);
					// Response.End throws ThreadAbortException, which the first catch swallows so
					// a completed download is not logged as an error.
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
