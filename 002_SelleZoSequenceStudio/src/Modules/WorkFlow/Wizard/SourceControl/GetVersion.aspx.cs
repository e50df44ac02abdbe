/*
 * Asks the source control service for a given version of a workflow, form or activity on behalf of
 * the current user. The version is identified by versionId and labelName from the request XML.
 * Page_Load calls PerformGetVersion and writes the exception message, or an empty string on
 * success.
 */
using System;
using System.Linq;
using System.Web;
using System.Xml;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.WorkflowElementDesigners;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.SourceControl
{
	public class GetVersion : SourceControlPage
	{
		private int versionId;
		private bool recursive;
		private string labelName;

		/// <summary>
		/// Initializes the fields of this page from the requests XML.
		/// </summary>
		protected override void InitializeMembersFromXml(XmlDocument doc)
		{
			base.InitializeMembersFromXml(doc);
			// versionId and recursive go through NVL with 0 and false, while labelName is taken as
			// is.
			versionId = doc.SelectSingleNode("//root/versionId").InnerText.NVL(0);
			recursive = doc.SelectSingleNode("//root/recursive").InnerText.NVL(false);
			labelName = doc.SelectSingleNode("//root/labelName").InnerText;
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			string errorMessage = string.Empty;
			try
			{
				PerformGetVersion(versionId, workflowElementId, workflowElementType, labelName, recursive);
			}
			catch (Exception ex)
			{
				// Return the ex to the calling JS
				errorMessage = ex.Message;
				Util.LogError(ex, "GetVersion.aspx", "Page_Load");
			}

			Response.Write(errorMessage);
		}

		private void PerformGetVersion(int versionId, Guid workflowElementId, Guid workflowElementType,
			string labelName, bool recursive)
		{
			// Fetched with the page's GetService, where the sibling pages use Global.Engine.
			var service = GetService<ISourceControlService>();

			if (service != null)
			{
				if (workflowElementType == WfUtil.GetWorkflowTypeId(typeof(Sequence.Workflow)))
				{
					service.GetVersion(Workflow, CurrentUser.UserId, versionId, labelName, recursive);
				}
				else if (workflowElementType == WfUtil.GetFormTypeId(typeof(Form)))
				{
					var form = Workflow.GetForm(workflowElementId);
					service.GetVersion(form, CurrentUser.UserId, versionId, labelName, recursive);
				}
				else if (workflowElementType != new Guid("00000000-0000-0000-0000-000000000201"))
				{
					var activity = Workflow.GetActivity(workflowElementId);
					// Activities always request recursive true. An element of the type id ending
					// in 201 matches no branch and gets no call, and the reply stays empty.
					service.GetVersion(activity, CurrentUser.UserId, versionId, labelName, true);
				}
			}
		}
	}
}
