/*
 * Shows the check-in history of a workflow, form or activity in a grid and lets the user pick a
 * version to restore. OnLoad resolves the element from query-string ids, binds the service's
 * versions and enables Restore only when any exist. gvVersions_RowDataBound fills each row and
 * wires its client handlers. OnPreRender exposes the application path to script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.WorkflowElementDesigners;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.SourceControl
{
	public class ListVersions : WorkflowPage
	{
		protected Button btnCancel;
		protected WizardForm WizardForm;
		protected WizardTemplatedPage ListVersionsPage;

		protected override void OnLoad(EventArgs e)
		{
			try
			{
				// Missing or malformed query values make the Guid constructor throw, and because
				// the catch only logs, the grid stays unbound.
				WorkflowId = new Guid(Request.QueryString["workflowId"]);
				Guid workflowElementId = new Guid(Request.QueryString["workflowElementId"]);
				Guid workflowElementType = new Guid(Request.QueryString["workflowElementType"]);
				Button btnRestore = ListVersionsPage.FindControl<Button>("btnRestore");
				Sequence.WorkflowElement workflowElement = null;
				var service = GetService<ISourceControlService>();

				if (workflowElementType == WfUtil.GetWorkflowTypeId(typeof(Sequence.Workflow)))
				{
					workflowElement = Workflow;
				}
				else if (workflowElementType == WfUtil.GetFormTypeId(typeof(Form)))
				{
					workflowElement = Workflow.GetForm(workflowElementId);
				}
				else
				{
					workflowElement = Workflow.GetActivity(workflowElementId);
				}

				IEnumerable<SourceControlVersion> versions = service.GetVersions(WorkflowId, workflowElement);
				// Example: zero versions leave Restore disabled, while one or more enable it.
				btnRestore.Enabled = versions.Count() > 0;
				Sequence.Design.Web.UI.WebControls.GridView gvVersions = ListVersionsPage.FindControl<Sequence.Design.Web.UI.WebControls.GridView>("gvVersions");
				gvVersions.DataSource = versions;
				gvVersions.DataBind();
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "ListVersions.aspx", "Page_Load()");
			}
		}

		protected void gvVersions_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			DataControlRowType rowType = e.Row.RowType;

			// Header, footer and pager rows are left as rendered.
			if (rowType == DataControlRowType.DataRow)
			{
				SourceControlVersion sourceControlVersion = (SourceControlVersion)e.Row.DataItem;
				Label lblLabelName = (Label)e.Row.FindControl("lblLabelName");
				e.Row.Cells[0].Text = sourceControlVersion.VersionId.ToString();
				e.Row.Cells[1].Text = sourceControlVersion.CheckInDate.ToString(GlobalizationInfo.Current.DateTimeFormat);
				// Stored text is HTML-encoded before it goes into the cells and the label.
				e.Row.Cells[2].Text = HttpUtility.HtmlEncode(sourceControlVersion.UserDisplayName);
				lblLabelName.Text = HttpUtility.HtmlEncode(sourceControlVersion.LabelName);
				lblLabelName.ToolTip = sourceControlVersion.LabelName;

				// Encoded for JavaScript because the label sits inside double quotes in the
				// onclick call, while the numeric version id needs no quoting.
				string labelName = AntiXss.JavaScriptEncode(sourceControlVersion.LabelName, false);
				e.Row.Attributes["onclick"] = string.Format("tr_onclick({0}, \"{1}\", event)", sourceControlVersion.VersionId, labelName);

				Button btnViewDescription = (Button)e.Row.FindControl("btnViewDescription");
				string description = AntiXss.JavaScriptEncode(sourceControlVersion.Description, false);
				// Returning false stops the button's default postback, so only the details are
				// shown.
				btnViewDescription.Attributes["onclick"] = string.Format("ShowDetails(\"{0}\"); return false;", description);
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			// ResolveUrl("~") yields the application root, for example / at the site root, and
			// stores it in the global applicationPath.
			Page.ClientScript.RegisterStartupScript(typeof(Page), "applicationPath", "var applicationPath='" + ResolveUrl("~") + "'; ", true);
		}
	}
}
