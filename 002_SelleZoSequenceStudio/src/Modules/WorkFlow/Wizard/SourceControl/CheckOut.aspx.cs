/*
 * Checks out a workflow, form or activity for the current user. The plain-text reply is empty on
 * success and holds the exception message otherwise. InitializeMembersFromXml adds the recursive
 * flag, and PerformCheckOut chooses the service call by the element type id.
 */
using System;
using System.Linq;
using System.Web;
using System.Xml;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.SourceControl
{
	public class CheckOut : SourceControlPage
	{
		private bool recursive;  // Indicates if the check-out rule covers the whole workflow.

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
			string errorMessage = string.Empty;
			try
			{
				PerformCheckOut(workflowElementId, workflowElementType, recursive);
			}
			catch (Exception ex)
			{
				// Return the ex to the calling JS
				errorMessage = ex.Message;
				// The error is logged and also returned, and because the content type is set after
				// the try, both outcomes go out as text/plain.
				Util.LogError(ex, "CheckOut.aspx", "Page_Load");
			}

			Response.ContentType = "text/plain";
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

		private void PerformCheckOut(Guid workflowElementId, Guid workflowElementType, bool recursive)
		{
			var service = Global.Engine.GetService<ISourceControlService>();
			// Without the service nothing is checked out, yet Page_Load still writes an empty
			// reply.
			if (service != null)
			{
				if (workflowElementType == WfUtil.GetWorkflowTypeId(typeof(Sequence.Workflow)))
				{
					service.CheckOut(Workflow, CurrentUser.UserId, recursive);
				}
				else if (workflowElementType == WfUtil.GetFormTypeId(typeof(Form)))
				{
					var form = Workflow.GetForm(workflowElementId);
					service.CheckOut(form, CurrentUser.UserId, recursive);
				}
				else if (workflowElementType != new Guid("00000000-0000-0000-0000-000000000201"))
				{
					var activity = Workflow.GetActivity(workflowElementId);
					// Unlike check-in, activities here pass the request's recursive flag, and the
					// type id ending in 201 gets no call.
					service.CheckOut(activity, CurrentUser.UserId, recursive);
				}
			}												
		}
	}
}
