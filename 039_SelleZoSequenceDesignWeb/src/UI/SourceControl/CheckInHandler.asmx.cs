/*
 * Receives an XML request body that names a workflow, a form or an activity along with a label,
 * checks that element in through the engine's source control service, and answers in plain text.
 * ProcessRequest reads the body and looks up the workflow. PerformCheckIn picks the element by its
 * type id. CheckInWithStatus runs the check-in and then reads the status again. An empty response
 * means success; any other text is either an exception message or "checkedout".
 */
using System;
using System.Web;
using System.Web.Services;
using SelleZo.Rad.Web.UI.Services;
using System.Xml;
using SelleZo.Sequence;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI.SourceControl;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.SourceControl
{
	[WebService(Namespace="http://tempuri.org/")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	public class CheckInHandler : IHttpHandler, System.Web.SessionState.IReadOnlySessionState, System.Web.SessionState.IRequiresSessionState
	{
		#region Methods

        /// <summary>
        /// Every value comes from a fixed //root/... path. If a node is missing, SelectSingleNode
        /// returns null and the InnerText access throws; a malformed Guid or bool throws
        /// FormatException. In both cases the catch below turns the error into the response text.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            string result = string.Empty;

            Guid workflowId = Guid.Empty;
            Guid workflowElementType = Guid.Empty;
            Guid workflowElementId = Guid.Empty;
            bool recursive = false;
            string labelName = String.Empty;
            string labelDescription = String.Empty;

            XmlDocument doc = new XmlDocument();

            try
            {
                // The reader is disposed before any node is queried, so all later work uses only
                // the loaded XmlDocument.
                using (XmlReader reader = SelleZo.Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(context.Request.InputStream))
                {
                    doc.Load(reader);
                }

                workflowId = new Guid(doc.SelectSingleNode("//root/workflowId").InnerText);
                workflowElementId = new Guid(doc.SelectSingleNode("//root/workflowElementId").InnerText);
                workflowElementType = new Guid(doc.SelectSingleNode("//root/workflowElementType").InnerText);
                labelName = doc.SelectSingleNode("//root/labelName").InnerText.Trim();
                labelDescription = doc.SelectSingleNode("//root/labelDescription").InnerText.Trim();
                // The parsed values of mode and futureInstancesOnly are not kept. Their only
                // effect is that a missing or non-numeric mode, or a non-boolean
                // futureInstancesOnly, fails the whole request.
                int.Parse(doc.SelectSingleNode("//root/mode").InnerText);
                recursive = bool.Parse(doc.SelectSingleNode("//root/recursive").InnerText);
                bool.Parse(doc.SelectSingleNode("//root/futureInstancesOnly").InnerText.Trim());

                // The caller comes from SecurityManager here, while the check-out and undo
                // handlers read it from HttpContext.Items.
                var user = SecurityManager.CurrentAuthenticatedUser;

                Workflow workflow;
                // The bool result of TryGetWorkflow is not checked. An unknown id leaves workflow
                // null, and PerformCheckIn then returns an empty string, which the client reads as
                // success.
                WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflow(workflowId, out workflow);

                result = this.PerformCheckIn(workflow, workflowElementId, workflowElementType, labelName, labelDescription, recursive, user);
            }
            catch (Exception ex)
            {
                // The full exception is written to the event log, and only its message is sent
                // back to the client.
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);

                result = ex.Message;
            }

            // The response is written even after an error. The client tells success from failure
            // only by whether the body is empty.
            context.Response.ContentType = "text/plain";
            context.Response.Write(result);
        }

        /// <summary>
        /// Dispatches on workflowElementType. The workflow type id checks in the whole workflow.
        /// The form type id checks in the form found by workflowElementId. The fixed id ending in
        /// 201 does nothing. Any other id is treated as an activity.
        /// </summary>
        protected string PerformCheckIn(
            Workflow workflow, Guid workflowElementId, Guid workflowElementType, string labelName, 
            string labelDescription, bool recursive, AuthenticatedUser user)
        {
            string result = string.Empty;

            // A null workflow skips every branch, so the method returns an empty string.
            if (workflow != null)
            {
                if (workflowElementType == WfUtil.GetWorkflowTypeId(typeof(Workflow)))
                {
                    result = this.CheckInWithStatus(workflow, user, labelName, labelDescription, recursive);
                }
                else
                    if (workflowElementType == WfUtil.GetFormTypeId(typeof(Sequence.Forms.Form)))
                    {
                        Sequence.Forms.Form form = workflow.GetForm(workflowElementId);
                        result = this.CheckInWithStatus(form, user, labelName, labelDescription, recursive);
                    }
                    else
                        if (workflowElementType != new Guid("00000000-0000-0000-0000-000000000201"))
                        {
                            Activity activity = workflow.GetActivity(workflowElementId);
                            // Activities are always checked in with recursive set to true,
                            // whatever the request asked for.
                            result = this.CheckInWithStatus(activity, user, labelName, labelDescription, true);
                        }
            }

            return result;
        }

		#endregion Methods


		#region Properties (1) 

		/// <summary>
		/// Returns false, so ASP.NET creates a new handler instance for each request.
		/// </summary>
		public bool IsReusable
		{
			get
			{
				return false;
			}
		}

		#endregion Properties

        /// <summary>
        /// Checks the element in under user.UserId and returns either "checkedout" or an empty
        /// string. For example, a non-admin caller with id 7 whose status afterwards shows 12, and
        /// who lacks the on-behalf permission, gets "checkedout". If the status shows 0 or 7, the
        /// result is empty.
        /// </summary>
        private string CheckInWithStatus(WorkflowElement workflow, AuthenticatedUser user, string labelName, string labelDescription, bool recursive)
        {
            bool isAdmin = user.IsAdministrator;
            WorkflowElementSourceControlStatus status;
            var sourceControlService = WorkflowRuntime.Engine.GetService<ISourceControlService>();
            // The designer service is used only when the caller is not an administrator, because
            // && short-circuits before the permission check.
            var workflowDesigner = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowDesignService>();
            if (sourceControlService != null)
            {
                sourceControlService.CheckIn(workflow, user.UserId, labelName, labelDescription, recursive);
                // The status is read after CheckIn, so it shows who still holds the element once
                // the check-in attempt has run.
                status = sourceControlService.IsCheckedOut(workflow);
                // here if we are not admin, and not able to check in on behalf of others
                // and it is checked out by someone else, and the checkout is not because of 
                // the activity being locked by the api
                if (!isAdmin 
                    && !workflowDesigner
                         .CheckDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.CheckInOnBehalfOfOthers)
                    && 
                    status.CheckedOutByUserId != user.UserId 
                    && 
                    status.CheckedOutByUserId != 0)
                    return "checkedout";
            }

            // This line is also reached when no source control service is registered, so that case
            // reports success without doing anything.
            return string.Empty;
        }
    }
}
