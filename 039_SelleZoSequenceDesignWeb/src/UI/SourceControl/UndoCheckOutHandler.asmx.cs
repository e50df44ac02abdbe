/*
 * Receives an XML request body that names a workflow element and undoes its check-out for the
 * calling user. ProcessRequest reads the ids and the recursive flag and takes the user from
 * HttpContext.Items. PerformUndoCheckOut looks up the workflow and routes the call by element
 * type. The body is empty on success and holds the exception message on failure.
 */
using System;
using System.Web;
using System.Web.Services;
using SelleZo.Rad.Web.UI.Services;
using System.Xml;
using SelleZo.Sequence;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.SourceControl
{
	[WebService(Namespace="http://tempuri.org/")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	public class UndoCheckOutHandler : IHttpHandler, System.Web.SessionState.IReadOnlySessionState, System.Web.SessionState.IRequiresSessionState
	{
        public void ProcessRequest(HttpContext context)
        {
            string result = string.Empty;

            Guid workflowId = Guid.Empty;
            Guid workflowElementType = Guid.Empty;
            Guid workflowElementId = Guid.Empty;
            bool recursive = false;

            XmlDocument doc = new XmlDocument();

            try
            {
                using (XmlReader xmlReader = SelleZo.Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(context.Request.InputStream))
                {
                    doc.Load(xmlReader);
                }

                // Each node must be present and well formed. Otherwise the exception is caught and
                // its message becomes the response.
                workflowId = new Guid(doc.SelectSingleNode("//root/workflowId").InnerText);
                workflowElementId = new Guid(doc.SelectSingleNode("//root/workflowElementId").InnerText);
                workflowElementType = new Guid(doc.SelectSingleNode("//root/workflowElementType").InnerText);
                recursive = bool.Parse(doc.SelectSingleNode("//root/recursive").InnerText);

                // Expects an AuthenticatedUser already stored in HttpContext.Items. If it is
                // absent, reading UserId throws into the catch.
                int userId = ((AuthenticatedUser)context.Items["AuthenticatedUser"]).UserId;

                this.PerformUndoCheckOut(workflowId, workflowElementId, workflowElementType, recursive, userId);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);

                result = ex.Message;
            }

            // Written on both paths, and an empty plain-text body means the undo succeeded.
            context.Response.ContentType = "text/plain";
            context.Response.Write(result);
        }

        #region Methods

		/// <summary>
		/// Does nothing when no source control service is registered or the workflow id is unknown,
		/// so the request still looks successful.
		/// </summary>
		private void PerformUndoCheckOut(Guid workflowId, Guid workflowElementId, Guid workflowElementType, bool recursive, int userId)
		{
            ISourceControlService sourceControlService = WorkflowRuntime.Engine.GetService<ISourceControlService>();
            if (sourceControlService != null)
			{
                Workflow workflow;
                WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflow(workflowId, out workflow);
                
                if (workflow != null)
                {
                    // The workflow type undoes the whole workflow, the form type undoes a single
                    // form, and the fixed id ending in 201 is skipped. Any other type is treated
                    // as an activity.
                    if (workflowElementType == WfUtil.GetWorkflowTypeId(typeof(Workflow)))
                    {
                        sourceControlService.UndoCheckOut(workflow, userId, recursive);
                    }
                    else
                        if (workflowElementType == WfUtil.GetFormTypeId(typeof(Sequence.Forms.Form)))
                        {
                            Sequence.Forms.Form form = workflow.GetForm(workflowElementId);
                            sourceControlService.UndoCheckOut(form, userId, recursive);
                        }
                        else
                            if (workflowElementType != new Guid("00000000-0000-0000-0000-000000000201"))
                            {
                                Activity activity = workflow.GetActivity(workflowElementId);
                                // Activities always pass recursive as true here, whatever the
                                // request sent.
                                sourceControlService.UndoCheckOut(activity, userId, true);
                            }
                }
			}
		}

		#endregion Methods


		#region Properties (1) 

		/// <summary>
		/// Returns false, so a new handler instance serves each request.
		/// </summary>
		public bool IsReusable
		{
			get
			{
				return false;
			}
		}

		#endregion Properties
	}
}
