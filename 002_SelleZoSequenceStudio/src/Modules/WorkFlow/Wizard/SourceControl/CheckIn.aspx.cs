/*
 * Checks in a workflow, form or activity for the current user under a label and description read
 * from the request XML, and answers with plain text. InitializeMembersFromXml fills the fields,
 * and Page_Load calls PermormCheckIn. The reply is an empty string on success and the exception
 * text otherwise.
 */
using System;
using System.Xml;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Administration;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.SourceControl
{
	public class CheckIn : SourceControlPage
	{
		protected int mode;
		protected string sheckInStr = string.Empty;
		private string labelName  = string.Empty;
		private string labelDescription = string.Empty;
		private bool recursive;  // Indicates if the check-in rule covers the whole workflow.
		private bool futureInstancesOnly; // Indicates if the check-in rule covers only future instances
		protected override void InitializeMembersFromXml(XmlDocument doc)
		{
			base.InitializeMembersFromXml(doc);
			// Label texts are trimmed, while mode, recursive and futureInstancesOnly go through
			// int.Parse and bool.Parse, which throw on text they cannot parse.
			labelName = doc.SelectSingleNode("//root/labelName").InnerText.Trim();
			labelDescription = doc.SelectSingleNode("//root/labelDescription").InnerText.Trim();
			mode = int.Parse(doc.SelectSingleNode("//root/mode").InnerText);
			recursive = bool.Parse(doc.SelectSingleNode("//root/recursive").InnerText);
			futureInstancesOnly = bool.Parse(doc.SelectSingleNode("//root/futureInstancesOnly").InnerText.Trim());
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// When the raising object's type name, lowered, is checkout_aspx, the handler returns
			// without writing anything.
			if (sender.GetType().Name.ToLower() == "checkout_aspx")
				return;
			string message;
			try
			{
				// PermormCheckIn never changes result from true, so a call that completes writes
				// an empty string.
				message = PermormCheckIn(workflowElementId, workflowElementType, labelName, labelDescription, recursive) == false ? "false" : "";
			}
			catch (Exception ex)
			{
				message = ex.Message;
				if(string.IsNullOrWhiteSpace(message))
				{
					// An exception with blank text is reported as false, the same reply a false
					// result would produce.
					message = "false";
				}
				Util.LogError(ex, "CheckIn.aspx", "Page_Load");
			}

			Response.Write(message);
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
		}

		protected bool PermormCheckIn(Guid workflowElementId, Guid workflowElementType, string labelName, string labelDescription, bool recursive)
		{
			bool result = true;
			var service = Global.Engine.GetService<ISourceControlService>();
			// With no service registered, no check-in happens and the caller still writes an empty
			// reply.
			if (service != null)
			{
				if (workflowElementType == WfUtil.GetWorkflowTypeId(typeof(Sequence.Workflow)))
				{
					service.CheckIn(Workflow, CurrentUser.UserId, labelName, labelDescription, recursive);
				}
				else if (workflowElementType == WfUtil.GetFormTypeId(typeof(Form)))
				{
					var form = Workflow.GetForm(workflowElementId);
					service.CheckIn(form, CurrentUser.UserId, labelName, labelDescription, recursive);
				}
				else if (workflowElementType != new Guid("00000000-0000-0000-0000-000000000201"))
				{
					var activity = Workflow.GetActivity(workflowElementId);
					// Activities are always checked in with recursive true, whatever the request
					// asked. An element whose type id is 00000000-0000-0000-0000-000000000201
					// matches no branch and gets no call.
					service.CheckIn(activity, CurrentUser.UserId, labelName, labelDescription, true);
				}
			}				

			return result;
		}

	}
}
