/*
 * Answers with an XML root element describing the checkout state of a workflow, form or activity
 * through checkedByUserName, isCheckedOutByCurrent, isCheckedOut and message. Page_Load resolves
 * the element from fixed type ids and derives a display title. It asks the source control service
 * for the element's status and writes one of three element sets. An unresolved element is reported
 * as checked out by the current user, and errors replace the message.
 */
using System;
using System.Xml;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Studio.BasePages;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.SourceControl
{
	public class IsCheckedOut : SourceControlPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// The writer is created before the try so the finally block can always close the
			// document.
			XmlTextWriter xmlWriter = new XmlTextWriter(Response.Output);
			Response.ContentType = "text/xml";
			Response.Charset = "utf-8";

			string message = string.Empty;
			try
			{
				xmlWriter.WriteStartDocument(true);
				xmlWriter.WriteStartElement("root");

				WorkflowElementSourceControlStatus workflowElementSourceControlStatus = null;
				ISourceControlService service = Global.Engine.GetService<ISourceControlService>();
				Sequence.WorkflowElement workflowElement = null;
				string wfElementName = null;
				if (service != null)
				{
					// Here the type is matched against Guid.Empty and fixed ids rather than
					// WfUtil. Any id other than the form id and the id ending in 201 is looked up
					// as an activity.
					if (workflowElementType == Guid.Empty)
					{
						workflowElement = Workflow;
						wfElementName = Workflow.GetType().Name.ToLower();
					}
					else if (workflowElementType == new Guid("00000000-0000-0000-0000-000000000202"))
					{
						workflowElement = Workflow.GetForm(workflowElementId);
						wfElementName = workflowElement.GetType().Name.ToLower();
					}
					else if (workflowElementType != new Guid("00000000-0000-0000-0000-000000000201"))
					{
						workflowElement = Workflow.GetActivity(workflowElementId);
						wfElementName = workflowElement.GetType().Name.ToLower();
					}
				}

				string wfElementTitle;
				// The title comes from the Name property, then Title, then the lowered type name,
				// and is empty when no element was resolved.
				if (workflowElement == null)
				{
					wfElementTitle = string.Empty;
				}
				else if (workflowElement.PropertyBag.ContainsGet("Name"))
				{
					wfElementTitle = workflowElement.Get<string>("Name");
				}
				else if (workflowElement.PropertyBag.ContainsGet("Title"))
				{
					wfElementTitle = workflowElement.Get<string>("Title");
				}
				else
				{
					wfElementTitle = workflowElement.GetType().Name.ToLower();
				}

				if (workflowElement != null)
				{
					workflowElementSourceControlStatus = service.IsCheckedOut(workflowElement);
					// When another user holds the checkout, the message names the lowered element
					// type, the title and that user's display name, for example The form 'X' is
					// checked out by, followed by the name.
					if (workflowElementSourceControlStatus.IsCheckedOut && workflowElementSourceControlStatus.CheckedOutByUserId != CurrentUser.UserId)
					{
						IUserInfo userInfo = ObsService.GetUserByUserId(workflowElementSourceControlStatus.CheckedOutByUserId);
						message = "The " + wfElementName + " '" + wfElementTitle + "' is checked out by " + userInfo.DisplayName + ".";
						xmlWriter.WriteElementString("checkedByUserName", userInfo.DisplayName);
						xmlWriter.WriteElementString("isCheckedOutByCurrent", false.ToString());
					}
					else if (workflowElementSourceControlStatus.IsCheckedOut)
					{
						xmlWriter.WriteElementString("checkedByUserName", CurrentUser.CurrentUserInfo.DisplayName);
						xmlWriter.WriteElementString("isCheckedOutByCurrent", true.ToString());
					}
					else
					{
						xmlWriter.WriteElementString("checkedByUserName", String.Empty);
						xmlWriter.WriteElementString("isCheckedOutByCurrent", false.ToString());
					}
					// Booleans are written through ToString, so the values read True or False.
					xmlWriter.WriteElementString("isCheckedOut", workflowElementSourceControlStatus.IsCheckedOut.ToString());
				}
				else
				{
					// Reached when the service is missing or the type id matched no branch. The
					// element is then shown as checked out by the caller, with an empty message.
					xmlWriter.WriteElementString("checkedByUserName", CurrentUser.CurrentUserInfo.DisplayName);
					xmlWriter.WriteElementString("isCheckedOutByCurrent", true.ToString());
					xmlWriter.WriteElementString("isCheckedOut", true.ToString());
				}

				xmlWriter.WriteElementString("message", message);
			}
			catch (Exception ex)
			{
				// Elements written before the failure stay in place, so the message may follow a
				// partial status.
				xmlWriter.WriteElementString("message", "Fail to retrieve the workflow element status.");
				Util.LogError(ex, "IsCheckedOut.aspx", "Page_Load");
			}
			finally
			{
				if (xmlWriter != null)
				{
					// WriteEndDocument closes the root element that is still open.
					xmlWriter.WriteEndDocument();
				}
			}
		}
	}
}
