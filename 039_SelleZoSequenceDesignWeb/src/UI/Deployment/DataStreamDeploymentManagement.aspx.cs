/*
 * Manages a data stream's deployments from a wizard page whose links open popup windows for
 * restoring, managing saved versions and creating a package. OnPreRender sets the client click
 * script of those links on every request, using the URL-encoded dataStreamId from the query
 * string. Render puts the data stream's name into the page titles on the first, non-async request.
 * GetClientClick builds the same popup settings for each link and asks the ScriptManager for the
 * script that opens the window.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using SelleZo.Sequence.Deployment.Analytics;
	using SelleZo.Sequence.DataStreams.Runtime;
	using SelleZo.Sequence.Options.Runtime;
	using SelleZo.Sequence.Web.Security;

	/// <summary>
	/// 	DataStreamDeploymentManagement.
	/// </summary>
	public class DataStreamDeploymentManagement : DataStreamDeploymentPage
	{
		protected WizardForm WizardForm;

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			var btnCreateCopy = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnCreateCopy");
			var btnRestore = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnRestore");
			var btnManageSaved = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnManageSaved");
			var btnCreatePackage = WizardForm.WizardPages[0].FindControl<LinkButton>("lbtnCreatePackage");

			var dataStreamId = new Guid(Request["dataStreamId"]);
			// The raw query value is parsed as a Guid, which throws if it is malformed; the
			// URL-encoded copy is what goes into the popup URLs.
			string encodedDatastreamId = AntiXss.UrlEncode(Request["dataStreamId"]);

			btnRestore.OnClientClick = GetClientClick(string.Format("~/Web/UI/Deployment/RestoreDataStream.aspx?dataStreamId={0}&importType={1}", encodedDatastreamId, DataStreamImportType.RestoreFrom));
			btnManageSaved.OnClientClick = GetClientClick(string.Format("~/Web/UI/Deployment/DataStreamVersionManagement.aspx?dataStreamId={0}", encodedDatastreamId));
			btnCreatePackage.OnClientClick = GetClientClick(string.Format("~/Web/UI/Deployment/CreateDataStreamPackage.aspx?dataStreamId={0}", encodedDatastreamId));

		}

		protected override void Render(HtmlTextWriter writer)
		{
			// The titles are formatted before base.Render, so a {0} placeholder in each title
			// shows the data stream name in this response's output.
			if (IsPostBack == false && IsAsync == false)
			{
				var dataStreamDefinitionService = GetService<IDataStreamDefinitionService>();
				var dataStreamId = new Guid(Request["dataStreamId"]);

				var dataStream = dataStreamDefinitionService.GetDataStream(dataStreamId);

				foreach (var page in WizardForm.WizardPages)
				{
					page.Title = string.Format(page.Title, dataStream.Name);
				}
			}
			base.Render(writer);
		}

		protected string GetClientClick(string url)
		{
			var popUp = new OpenWindowOptions(this);
			popUp.Url = url;
			popUp.Width = Unit.Pixel(810);
			popUp.Height = Unit.Pixel(600);
			popUp.Center = true;
			popUp.ShowToolBar = false;
			popUp.ShowLocation = false;
			popUp.ShowDirectories = false;
			popUp.ShowStatusBar = false;
			popUp.Scrollable = true;
			popUp.Resizable = true;
			popUp.CopyHistory = false;
			// CancelPostBack is set so that clicking the link opens the popup instead of posting
			// the page back.
			popUp.CancelPostBack = true;

			// Every link passes the same window name, so all three popups use one named window.
			popUp.Name = "datastreamversionmanagement";

			return ScriptManager.GetCurrent(Page).GetOpenWindowReference(popUp);
		}
	}
}
