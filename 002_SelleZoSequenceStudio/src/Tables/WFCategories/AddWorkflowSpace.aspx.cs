/*
 * Shows all workflow spaces sorted by name and adds the selected one to a workflow category. The
 * category id is read from the "OrgCookie" cookie. After a successful add, the space is removed
 * from the list, and a startup script refreshes the opener's root workspace node and reloads the
 * tree frame for the category. A failure logs the error and alerts either "already exists", when
 * the message mentions "unique", or a generic save failure.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Linq;

using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Common;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Web.Design;
using SelleZo.Sequence.WorkflowEngine;

using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Studio.BasePages;

namespace SelleZo.Sequence.Studio.Tables.WFCategories
{
	/// <summary>
	///		Summary description for AddWorkflowSpace.
	/// </summary>
	public class AddWorkflowSpace : AdministrationSecuredPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm frmAddEmp;
		protected System.Web.UI.WebControls.Label lblTitle;
		protected System.Web.UI.WebControls.ListBox lstWorkflows;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnClose;

		/// <summary>
		/// Supplies the text shown when the base secured page denies access.
		/// </summary>
		protected override void InitializePermissionViolationMessage()
		{
			PermissionViolationMessage = "You don't have sufficient permissions to add a workflow space to a workflow category.";
		}
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Texts and list items are set only on the first request; ViewState keeps them, so an
			// item removed after an add stays removed across postbacks.
			if (!IsPostBack)
			{
				GetPageData();
				FillList();
			}

			if (GlobalizationInfo.Current.IsRightToLeft)
			{
				Form.Attributes["dir"] = "rtl";
			}

			// Set on every request. The client handler gets the empty-selection message, and
			// returning false from onclick cancels the postback.
			btnAdd.Attributes["onclick"] = string.Format("return btnAdd_onclick(\"{0}\")", RsAlerts.WorkflowSpaceEmpty);

			lstWorkflows.Attributes["ondblclick"] = "selectEmp_ondblclick()";
		}

		#region ASP.NET Web Form Designer generated code
		/// <summary>
		/// Raises OnInit event.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		protected void GetPageData()
		{
			lblTitle.Text = RsFieldLabels.ChooseWorkflowToAdd;
			btnAdd.Text = RsButtons.Add;
			btnClose.Value = RsButtons.Close;
		}

		protected void FillList()
		{
			try
			{
				// Errors while reading the spaces are logged and leave the list partly or entirely
				// empty.
				foreach (var workflowSpace in DefinitionService.WorkflowSpaces.OrderBy(w => w.Name))
				{
					ListItem li = new ListItem(workflowSpace.Name, workflowSpace.Id.ToString());
					lstWorkflows.Items.Add(li);
				}
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Tables/WFCategories/AddWorkflowSpace.aspx", "FillList");
			}
		}
		protected void btnAdd_Click(object sender, System.EventArgs e)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			try
			{
				// SelectedValue is empty when nothing is selected, so new Guid throws and the
				// generic failure alert is shown.
				Guid workflowSpaceId = new Guid(lstWorkflows.SelectedValue);
				// A missing cookie or a non-Guid value throws here and is also reported as a
				// failed save.
				Guid workflowCategoryId = new Guid(Request.Cookies["OrgCookie"].Value);
				AdministrationService.AddWorkflowSpaceToCategory(workflowSpaceId, workflowCategoryId);
				// Removed only after the service call succeeds, so a space that failed to be added
				// stays selectable.
				lstWorkflows.Items.Remove(lstWorkflows.SelectedItem);
				// The try/catch ignores script errors when the opener window or its function is
				// not available.
				sb.Append("try{window.parent.opener.top.refreshRootWorkspaceNode();}catch (ex) { }\n");
				sb.AppendFormat("window.parent.frames[\"FLeft\"].IFrameTree.IFDocAction.navigate(\"TreeAction.aspx?Key={0}\");\n", workflowCategoryId);
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Tables/WFCategories/AddWorkflowSpace.aspx", "btnAdd_Click");
				// A duplicate link is recognised only by the word "unique" in the exception
				// message, ignoring case.
				if (ex.Message.IndexOf("unique", StringComparison.InvariantCultureIgnoreCase) != -1)
					sb.AppendFormat("alert(\"{0}\");\n", RsAlerts.RecordAlreadyExistsInTable);
				else
					sb.AppendFormat("alert(\"{0}\");\n", RsAlerts.FailedSaveDataToTable);
			}
			sb.Append("//-->\n</script>\n");
			ClientScript.RegisterStartupScript(typeof(Page), "addClick", sb.ToString());
		}
	}
}
