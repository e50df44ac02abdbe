/*
 * Undoes the current user's checkout of a workflow, form or activity and replies with plain text.
 * The reply is empty on success, the exception message on failure, or false when that message is
 * blank. PerformUndoCheckOut picks the service call by the element type id, using the recursive
 * flag read in InitializeMembersFromXml.
 */
using System;
using System.Xml;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Administration;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.SourceControl
{
	public class UndoCheckOut : SourceControlPage
	{
		private bool recursive;  // Indicates if the check-out rule covers the whole workflow.

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Initializes the fields of this page from the requests XML.
		/// </summary>
		protected override void InitializeMembersFromXml(XmlDocument doc)
		{
			base.InitializeMembersFromXml(doc);
			// Read with NVL, given false.
			recursive = doc.SelectSingleNode("//root/recursive").InnerText.NVL(false);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			string message = "";
			try
			{
				PerformUndoCheckOut(workflowElementId, workflowElementType, recursive);
			}
			catch (Exception ex)
			{
				message = ex.Message;
				if (string.IsNullOrWhiteSpace(message))
				{
					// A blank exception message still yields a non-empty reply, so a failure is
					// never answered with an empty string.
					message = "false";
				}
				Util.LogError(ex, "UndoCheckOut.aspx", "Page_Load");
			}

			Response.Write(message);
		}

		private void PerformUndoCheckOut(Guid workflowElementId, Guid workflowElementType, bool recursive)
		{
			var service = Global.Engine.GetService<ISourceControlService>();
			// Without the service nothing is undone and the reply is still empty.
			if (service != null)
			{
				if (workflowElementType == WfUtil.GetWorkflowTypeId(typeof(Sequence.Workflow)))
				{
					service.UndoCheckOut(Workflow, CurrentUser.UserId, recursive);
				}
				else if (workflowElementType == WfUtil.GetFormTypeId(typeof(Form)))
				{
					var form = Workflow.GetForm(workflowElementId);
					service.UndoCheckOut(form, CurrentUser.UserId, recursive);
				}
				else if (workflowElementType != new Guid("00000000-0000-0000-0000-000000000201"))
				{
					var activity = Workflow.GetActivity(workflowElementId);
					// Activities always pass true for recursive, and the type id ending in 201
					// gets no call.
					service.UndoCheckOut(activity, CurrentUser.UserId, true);
				}
			}			
		}
	}
}
