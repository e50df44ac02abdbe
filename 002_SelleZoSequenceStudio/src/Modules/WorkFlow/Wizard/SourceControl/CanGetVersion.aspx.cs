/*
 * Reports as plain text whether the current user may get a version of a workflow, form or
 * activity, where an empty response means yes. Page_Load resolves the element from the inherited
 * type and id and verifies View and Edit design-time permissions. It then checks either that one
 * element's checkout state or, when recursive is set, the whole workflow's candidates. Any refusal
 * text is collected in a StringBuilder.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.WorkTime;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.SourceControl
{
	public class CanGetVersion : SourceControlPage
	{
		private bool recursive;  // Indicates if the rule covers the whole workflow.

		protected override void InitializeMembersFromXml(XmlDocument doc)
		{
			base.InitializeMembersFromXml(doc);
			// A missing value or non-boolean text leaves recursive false, since TryParse fails
			// without throwing.
			bool.TryParse(doc.SelectSingleNode("//root/recursive").InnerText, out recursive);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			var sb = new StringBuilder();
			String errorMessage = null;
			try
			{
				WorkflowElement workflowElement = null;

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
					// Any type id that matches neither the workflow id nor the form id is treated
					// as an activity.
					workflowElement = Workflow.GetActivity(workflowElementId);
				}

				try
				{
					var workflowDesignService = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowDesignService>();
					workflowDesignService.VerifyDesignTimePermissions(workflowElement,
						WorkflowDesignTimeAuthorizedActions.View,
						WorkflowDesignTimeAuthorizedActions.Edit
					);
				}
				catch (UnauthorizedAccessException ex)
				{
					// A permission failure becomes the response text and skips the checkout checks
					// below.
					errorMessage = ex.Message;
				}

				if (errorMessage == null)
				{
				if (!recursive)
				{
					var status = service.IsCheckedOut(workflowElement);
					// Only a checkout by another user blocks; an element checked out by the
					// caller, or not checked out at all, adds nothing.
					if (status.IsCheckedOut && status.CheckedOutByUserId != CurrentUser.UserId)
					{
						IUserInfo userInfo = ObsService.GetUserByUserId(status.CheckedOutByUserId);
								sb.AppendFormat("The {0} (id={1}) is checked-out by User {2} (id={3})\n", workflowElement.GetType().Name, workflowElementId, userInfo.DisplayName, userInfo.UserId);
					}
				}
				else
				{
					var items = service.GetCanGetVersionRecursive(Workflow, CurrentUser.UserId);
					// Example: three candidates, all marked new, pass the first test but count
					// zero in the second, which yields the not previously checked in message.
					if (items == null || items.Count() == 0)
							sb.Append("All the workflow elements are checked out by other users.");
					else if (items.Count(item => !item.IsNewWorkflowElement) == 0)
							sb.Append("None of the workflow elements was previously checked in.");
				}
					// An empty builder yields an empty string, which the response carries as
					// permission.
					errorMessage = sb.ToString();
				}
			}
			catch (Exception ex)
			{
				// Return the error and indicate that the action is not permitted
				errorMessage = "Fail to retrieve the source control status.";
				Util.LogError(ex, "CanGetVersion.aspx", "Page_Load");
			}

			Response.Write(errorMessage);
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
		}
	}
}
