/*
 * Brackets workflow and activity operations with logical operations on Trace.CorrelationManager
 * and emits the matching trace events. Each Start method pushes a trace record and writes an
 * event, and the paired Stop method writes an event and then pops. Calls therefore have to nest
 * and pair up. Workflow-level operations push a WorkflowInstanceTraceRecord with a fresh Guid.
 * Activity-level operations build a record linked to whatever record is on top of the stack, so
 * nested operations can be traced back to their parent. The remaining methods only write single
 * events.
 */
namespace SelleZo.Sequence.Diagnostics
{
    using System;
    using System.Collections;
    using System.Diagnostics;

    public sealed class WorkflowRuntimeTrace : WorkflowEngineTrace
    {
        internal WorkflowRuntimeTrace(string traceSourceName)
            : base(traceSourceName)
        {
        }

        /// <summary>
        /// This is the correlation manager's stack for the current logical thread, shared with any
        /// other code there that starts or stops logical operations.
        /// </summary>
        internal Stack OperationStack
        {
            get { return Trace.CorrelationManager.LogicalOperationStack; }
        }

        internal void StartWorkflowExecutionOperation(WorkflowInstance workflowInstance)
        {
            // The push comes before the Start event, and the Stop methods pop after their Stop
            // event, so both events are written while this record is on top. An unmatched Start
            // leaves a stale record that later activity records take as their parent.
            Trace.CorrelationManager.StartLogicalOperation(new WorkflowInstanceTraceRecord(Guid.NewGuid(), workflowInstance));
            this.TraceEvent(TraceEventType.Start, Rs.TraceStartingWorkflowExecution, workflowInstance.Workflow.Name, workflowInstance.Id);
        }

        internal void StopWorkflowExecutionOperation()
        {
            this.TraceEvent(TraceEventType.Stop, Rs.TraceFinishedWorkflowInstanceExecution);
            Trace.CorrelationManager.StopLogicalOperation();
        }

        internal void StartWorkflowRollbackOperation(WorkflowInstance workflowInstance)
        {
            Trace.CorrelationManager.StartLogicalOperation(new WorkflowInstanceTraceRecord(Guid.NewGuid(), workflowInstance));
            // Passes 0 where the activity-based overload passes its target activity instance, so
            // both overloads use the same format string.
            this.TraceEvent(TraceEventType.Start, Rs.TraceStartingWorkflowInstanceRollback, workflowInstance, workflowInstance.Id, 0);
        }

        internal void StartWorkflowRollbackOperation(ActivityInstance toActivityInstance)
        {
            Trace.CorrelationManager.StartLogicalOperation(new WorkflowInstanceTraceRecord(Guid.NewGuid(), toActivityInstance.WorkflowInstance));
            this.TraceEvent(TraceEventType.Start, Rs.TraceStartingWorkflowInstanceRollback, toActivityInstance.WorkflowInstance, toActivityInstance.WorkflowInstance.Id, toActivityInstance);
        }

        internal void StopWorkflowRollbackOperation(WorkflowInstanceRollbackResult result)
        {
            // A null result logs the plain finish message; otherwise the cancelled flag and the
            // reason are included. The pop runs in both cases.
            if (result == null)
            {
                this.TraceEvent(TraceEventType.Stop, Rs.TraceFinishedWorkflowInstanceRollback);
            }
            else
            {
                this.TraceEvent(TraceEventType.Stop, Rs.TraceFinishedWorkflowInstanceRollbackWithResult, result.Cancelled, result.CancelReason);
            }
            Trace.CorrelationManager.StopLogicalOperation();
        }

        internal void StartWorkflowDeleteOperation(WorkflowInstance workflowInstance)
        {
            Trace.CorrelationManager.StartLogicalOperation(new WorkflowInstanceTraceRecord(Guid.NewGuid(), workflowInstance));
            this.TraceEvent(TraceEventType.Start, Rs.TraceStartingWorkflowInstanceDelete, workflowInstance, workflowInstance.Id);
        }

        internal void StartWorkflowAbortOperation(WorkflowInstance workflowInstance)
        {
            Trace.CorrelationManager.StartLogicalOperation(new WorkflowInstanceTraceRecord(Guid.NewGuid(), workflowInstance));
            this.TraceEvent(TraceEventType.Start, Rs.TraceStartingWorkflowInstanceAbort, workflowInstance, workflowInstance.Id);
        }

        internal void StopWorkflowDeleteOperation(WorkflowInstanceDeleteResult result)
        {
            if (result == null)
            {
                this.TraceEvent(TraceEventType.Stop, Rs.TraceFinishedWorkflowInstanceDelete);
            }
            else
            {
                this.TraceEvent(TraceEventType.Stop, Rs.TraceFinishedWorkflowInstanceDeleteWithResult, result.Cancelled, result.CancelReason);
            }
            Trace.CorrelationManager.StopLogicalOperation();
        }

        internal void StopWorkflowAbortOperation(WorkflowInstanceAbortResult result)
        {
            if (result == null)
            {
                this.TraceEvent(TraceEventType.Stop, Rs.TraceFinishedWorkflowInstanceAbort);
            }
            else
            {
                this.TraceEvent(TraceEventType.Stop, Rs.TraceFinishedWorkflowInstanceAbortWithResult, result.Cancelled, result.CancelReason);
            }
            Trace.CorrelationManager.StopLogicalOperation();
        }

        internal void ActivityInstanceCreating(Activity activity)
        {
            this.TraceEvent(TraceEventType.Information, Rs.TraceCreatingActivityInstance, activity.Name);
        }

        internal void MessageInstanceCreating(ActivityInstance activityInstance)
        {
            this.TraceEvent(TraceEventType.Information, Rs.TraceCreatingMessageInstances);
        }

        internal void ActivityInstanceCreated(ActivityInstance activityInstance)
        {
            this.TraceEvent(TraceEventType.Information, Rs.TraceActivityInstanceCreated, activityInstance.Activity.Name, activityInstance.Id);
        }

        internal void StartActivityExecutionOperation(ActivityInstance activityInstance)
        {
            // Unlike the workflow-level starts, the record here is linked to the current top of
            // the stack, so the linking has to happen before the push.
            Trace.CorrelationManager.StartLogicalOperation(this.CreateActivityInstanceTraceRecord(activityInstance));
            this.TraceEvent(TraceEventType.Start, Rs.TraceStartingActivityInstanceExecution, activityInstance.Activity.Name, activityInstance.Id);
        }

        internal void StopActivityExecutionOperation()
        {
            this.TraceEvent(TraceEventType.Stop, Rs.TraceFinishedActivityInstanceExecution);
            Trace.CorrelationManager.StopLogicalOperation();
        }

        internal void StartActivityRedirectOperation(ActivityInstance activityInstance)
        {
            Trace.CorrelationManager.StartLogicalOperation(this.CreateActivityInstanceTraceRecord(activityInstance));
            this.TraceEvent(TraceEventType.Start, Rs.TraceStartingActivityInstanceRedirection, activityInstance.Activity.Name, activityInstance.Id);
        }

        internal void StopActivityRedirectOperation(ActivityInstance activityInstance)
        {
            this.TraceEvent(TraceEventType.Stop, Rs.TraceFinishedActivityInstanceRedirection, activityInstance.Activity.Name, activityInstance.Id);
            Trace.CorrelationManager.StopLogicalOperation();
        }

        internal void StartActivityInstanceDeleteOperation(ActivityInstance activityInstance)
        {
            Trace.CorrelationManager.StartLogicalOperation(this.CreateActivityInstanceTraceRecord(activityInstance));
            // Logged at Information rather than Start level. Its stop method pops without writing
            // any event.
            this.TraceEvent(TraceEventType.Information, Rs.TraceActivityInstanceDeleting, activityInstance);
        }

        internal void ActivityInstanceDeleted(ActivityInstance activityInstance)
        {
            this.TraceEvent(TraceEventType.Information, Rs.TraceActivityInstanceDeleted, activityInstance);
        }

        internal void ActivityInstanceDeleteFailed(ActivityInstance activityInstance, Exception ex)
        {
            // Writes the exception object as Error-level trace data without popping the stack, so
            // StopActivityInstanceDeleteOperation is still required after a failure.
            this.TraceData(TraceEventType.Error, ex);
        }

        internal void StopActivityInstanceDeleteOperation()
        {
            Trace.CorrelationManager.StopLogicalOperation();
        }

        internal void ActivityExecutionCanceledActivityIsNotEnabled(Activity activity)
        {
            this.TraceEvent(TraceEventType.Warning, Rs.TraceActivityExecutionCanceledActivityIsNotEnabled, activity.Name);
        }

        /// <summary>
        /// Takes the parent's Id and ActivityId from the record on top of the stack. For example,
        /// inside a workflow execution whose record has Id T and activity id G, the new record gets
        /// parentId T and parentActivityId G. With an empty stack, or a top item that is not a
        /// TraceRecord, it gets String.Empty and Guid.Empty.
        /// </summary>
        ActivityInstanceTraceRecord CreateActivityInstanceTraceRecord(ActivityInstance activityInstance)
        {
            string parentId = String.Empty;
            Guid parentActivityId = Guid.Empty;
            if (this.OperationStack.Count > 0)
            {
                TraceRecord parentOperation = this.OperationStack.Peek() as TraceRecord;
                if (parentOperation != null)
                {
                    parentId = parentOperation.Id;
                    parentActivityId = parentOperation.ActivityId;
                }
            }

            return new ActivityInstanceTraceRecord(parentId, parentActivityId, activityInstance);
        }
    }
}
