/*
 * Script-callable web service behind the debugger's client pages; each method fetches the
 * debugging or execution service from WorkflowRuntime.Engine on every call. Breakpoints are set on
 * workflow links and attached to one instance for the current user, while continuing, detaching
 * and removing breakpoints are passed straight to the debugging service. Other methods look up
 * activity instances of a workflow instance, and ValidateWorkflowInstanceId checks that an
 * instance belongs to a given workflow. AddBreakpoint also tells the client whether the chosen
 * link lies on the current edge of execution, which GetEdgeLinksIds computes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using Diag = SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Runtime;
using System.Diagnostics;


namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    [WebService(Namespace = "http://workflow-vendor.example/sequence/2011/05/workflow/design")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ScriptService()]
    public class WorkflowDebuggerService : WebService
    {

        //AddBreakpoint
        [WebMethod(EnableSession = true)]
        public bool AddBreakpoint(Guid workflowId, Guid linkId, long workflowInstanceId)
        {
            //add breakpoint
            var workflowDebuggingService = WorkflowRuntime.Engine.GetServiceWithCheck<Diag.IWorkflowDebuggingService>();
            // The breakpoint is created on the workflow definition first, because its Id is needed
            // to attach it to this instance for the current user.
            Diag.BreakPoint breakPoint = workflowDebuggingService.SetBreakPoint(workflowId, linkId);
            
            //attached breakpoint to the instance
            workflowDebuggingService.AttachWorkflowInstanceBreakPoint(workflowInstanceId, WorkflowRuntime.Engine.GetCurrentUser().UserId, breakPoint.Id);

            // returns if breakpoint was added to a "valid" link (after it, shoud immediatly redirect)
            HashSet<Guid> edgeLinksIds = GetEdgeLinksIds(workflowInstanceId);
            // True when the link leaves a pending or completed activity instance and no activity
            // instance has yet been started along it in this workflow instance.
            return edgeLinksIds.Contains(linkId);
        }

        //RemoveBreakpoint
        [WebMethod(EnableSession = true)]
        public void RemoveBreakpoint(Guid workflowId, Guid linkId)
        {
            var workflowDebuggingService = WorkflowRuntime.Engine.GetServiceWithCheck<Diag.IWorkflowDebuggingService>();
            // Removes the breakpoint by workflow and link only, without a workflow instance id.
            workflowDebuggingService.RemoveBreakPoint(workflowId, linkId);
        }

        //GetActivityInstance
        [WebMethod(EnableSession = true)]
        public long GetActivityInstance(Guid activityId, long workflowInstanceId)
        {
            WorkflowInstance workflowInstance = GetWorkflowInstnace(workflowInstanceId);
            // Returns the first activity instance of that activity, or 0 when there is none; when
            // the activity has several instances, the collection's order decides which one is
            // returned.
            var activityInstance = workflowInstance.ActivityInstances.FirstOrDefault(ai => ai.ActivityId == activityId);
            if (activityInstance != null)
                return activityInstance.Id;
            else
                return 0;
        }

        //Redirect
        [WebMethod(EnableSession = true)]
        public void RedirectWorkflow(long workflowInstanceId)
        {
            var workflowDebuggingService = WorkflowRuntime.Engine.GetServiceWithCheck<Diag.IWorkflowDebuggingService>();
            workflowDebuggingService.Continue(workflowInstanceId);
        }
        //DetachDebugger
        [WebMethod(EnableSession = true)]
        public void DetachDebugger(long workflowInstanceId)
        {
            var workflowDebuggingService = WorkflowRuntime.Engine.GetServiceWithCheck<Diag.IWorkflowDebuggingService>();
            workflowDebuggingService.DetachDebugger(workflowInstanceId);
        }

        [WebMethod(EnableSession = true)]
        public object GetActivityProperties(long workflowInstanceId, long activityInstanceId)
        {
            WorkflowInstance workflowInstance = GetWorkflowInstnace(workflowInstanceId);
            // Returns one anonymous object per matching activity instance, with both identifiers
            // as lower-case hyphenated strings (format D) for the script serializer.
            return workflowInstance.ActivityInstances.Where(ai => ai.Id == activityInstanceId).Select(ai => new { ActivityId = ai.ActivityId.ToString("D").ToLower(), ActivityTypeId = WfUtil.GetActivityTypeId(ai.Activity).ToString("D").ToLower() });
        }

        private HashSet<Guid> GetEdgeLinksIds(long workflowInstanceId)
        {
            HashSet<Guid> hs = new HashSet<Guid>();
            //get instance
            WorkflowInstance workflowInstance = GetWorkflowInstnace(workflowInstanceId);
            //run all (suspended and completed) instances
            foreach (ActivityInstance activityInstance in workflowInstance.ActivityInstances.Where(ai => (ai.Status == ActivityInstanceStatus.Pending) || (ai.Status == ActivityInstanceStatus.Completed)))
            {
                //foreach link that is connected to my target
                foreach (Link targetLink in activityInstance.Activity.TargetLinks)
                {
                    try
                    {
                        //chack that link
                        var liInstance = workflowInstance.ActivityInstances.FirstOrDefault(ai => (object)ai.SourceActivityInstance == (object)activityInstance && (object)ai.Activity == (object)targetLink.TargetActivity);                       
                        //if it doesn't exist add it
                        if (liInstance == null)
                        {
                            hs.Add(targetLink.Id);
                        }
                    }
                    // if unautherized exception than the link is after the breakpoint
                    catch (UnauthorizedAccessException)
                    {
                        hs.Add(targetLink.Id);
                    }

                }
            }
            return hs;
        }

        private WorkflowInstance GetWorkflowInstnace(long workflowInstanceId)
        {

            // Shared by the methods that need an instance: it gets the execution service from the
            // engine and asks it for the instance by id.
            var workflowExecutionService = ((IServiceProviderEx)WorkflowRuntime.Engine).GetService<IWorkflowExecutionService>();
            return workflowExecutionService.GetWorkflowInstance(workflowInstanceId);
        }

        [WebMethod(EnableSession = true)]
        public bool ValidateWorkflowInstanceId(long workflowInstanceId,Guid workflowId)
        {
            var workflowExecutionService = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowExecutionService>();
            var actualWorkflowInstance = workflowExecutionService.GetWorkflowInstance(workflowInstanceId);
            // True only when the stored instance's workflow id equals the one given; any other
            // workflow id gives false.
            if (actualWorkflowInstance.WorkflowId == workflowId)
                return true;
            else
                return false;
        }

    }


}
