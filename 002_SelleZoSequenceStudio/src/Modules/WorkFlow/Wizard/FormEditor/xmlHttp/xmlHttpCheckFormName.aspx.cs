/*
 * Answers an XML HTTP request asking whether a form name is free in a workflow, writing 0 when it
 * is and 1 when it is not. The request body holds formName, workflowId and activityId. Another
 * activity in the workflow with the same name, compared without regard to case, gives 1. A
 * workflow that cannot be found, or a missing design service, also gives 1. An exception is logged
 * and nothing is written.
 */
#region

using System;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Studio.BasePages;

#endregion

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.xmlHttp
{
	using AdministrationSecuredPage = SelleZo.Sequence.Studio.BasePages.AdministrationSecuredPage; // the Studio's own base page
	public class xmlHttpCheckFormName : AdministrationSecuredPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			Guid workflowId = Guid.Empty;
			Guid activityId = Guid.Empty;

			try
			{
				XmlDocument inputXml = new XmlDocument();

				using (var reader = Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(this.Request.InputStream))
				{
					inputXml.Load(reader);
				}

				String formName = inputXml.SelectSingleNode("//formName").InnerText;

				Sequence.Utility.GuidUtil.TryParse(inputXml.SelectSingleNode("//workflowId").InnerText, out workflowId);
				Sequence.Utility.GuidUtil.TryParse(inputXml.SelectSingleNode("//activityId").InnerText, out activityId);

				if (this.DesignService != null)
				{
					Workflow workflow = null;
					this.DesignService.TryGetWorkflow(workflowId, out workflow);

					// An unknown workflow is answered with 1, the same as a taken name, so the
					// name is never reported as free.
					if (workflow == null)
					{
						DiagnosticUtility.EventLog.LogError("xmlHttpCheckFormName.aspx, Invalid workflow Id");
						this.Response.Write("1");
						return;
					}

					// The activity being edited is excluded by id, so keeping a form's current
					// name does not count as a clash.
					Activity activity = (from a in workflow.Activities
										 where a.Name.Equals(formName, StringComparison.InvariantCultureIgnoreCase) &&
											a.Id != activityId
										 select a).FirstOrDefault();

					if (activity == null)
						this.Response.Write("0");
					else
						this.Response.Write("1");
				}
				else
				{
					DiagnosticUtility.EventLog.LogError("xmlHttpCheckFormName.aspx, Cannot get Design Service");
					this.Response.Write("1");
				}
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Modules/WorkFlow/Wizard/FormEditor/xmlHttp/xmlHttpCheckFormName.aspx", "Page_Load");
			}
		}
	}
}
