/*
 * Answers an XML POST with 0 when an activity name is free in the workflow and 1 when another
 * activity already uses it. OnPreInit reads workflowId, activityId and activityName from the
 * request body before base.OnPreInit runs. Each of these elements must exist and both ids must
 * parse as Guids, or OnPreInit throws.
 */
using System;
using System.Linq;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Reports;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Exceptions;
 
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	public partial class httpCheckActivityNameForWorkflow : ActivityPage<Activity>
	{
		string activityName;

		protected void Page_Load(object sender, EventArgs e)
		{
			Response.ContentType = "text/xml";
			Response.Charset = "UTF-8";
			XmlTextWriter xmlWriter = new XmlTextWriter(Response.Output);

			try
			{
				Activity oldActivity = null;

				// A known activity is left out of the search, so it may keep its own name. With no
				// activity id any match counts, and with only an activity id that activity's own
				// workflow is searched. When both ids are empty nothing is searched and 0 is sent.
				// Names are compared with ==, so case matters.
				if (this.WorkflowId != Guid.Empty)
				{
					if (this.ActivityId != Guid.Empty)
					{
						oldActivity = Workflow.Activities.FirstOrDefault(
							act => (act.Name == activityName) && (act.Id != this.ActivityId));
					}
					else
					{
						oldActivity = Workflow.Activities.FirstOrDefault(
							act => (act.Name == activityName));
					}
				}
				else if (this.ActivityId != Guid.Empty)
				{
					oldActivity = Activity.Workflow.Activities.FirstOrDefault(
						act => (act.Name == activityName) && (act.Id != this.ActivityId));
				}
 
				if (oldActivity == null)
				{
					Response.Write("0");
				}
				else
				{
					Response.Write("1");
				}
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Modules/Workflow/Wizard/FormEditor/xmlHttp/httpCheckActivityNameForWorkflow.aspx", "Page_Load");
			}
		}

		protected override void OnPreInit(EventArgs e)
		{
			XmlDocument xmldoc = new XmlDocument();
			using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
			{
				xmldoc.Load(xmlReader);
			}
			this.WorkflowId = new Guid(xmldoc.SelectSingleNode("//workflowId").InnerText);
			this.ActivityId = new Guid(xmldoc.SelectSingleNode("//activityId").InnerText);
			this.activityName = xmldoc.SelectSingleNode("//activityName").InnerText;
			base.OnPreInit(e);
		}

		protected override string GetPermissionViolationMessage()
		{
			return string.Format("You don't have sufficient permissions to access the '{0}' activity.", this.activityName);
		}
	}
}
