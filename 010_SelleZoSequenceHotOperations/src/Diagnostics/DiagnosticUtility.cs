/*
 * Tracing helpers for the hot-operations engine, all writing to one static Trace created with the
 * source name "sequence.hotoperations". Most methods first test the matching level flag
 * (ShouldTraceVerbose, ShouldTraceInformation, ShouldTraceWarning or ShouldTraceError). That way
 * the message, LINQ joins and stack walks are built only when that level is enabled. Several
 * methods take the logged method name from a StackTrace frame instead of a parameter, so they must
 * be called directly from the method whose name should appear. Allocation failure summaries go
 * through TraceUpdateCaseAllocationEnded, which hands off to a private formatter, and collections
 * are rendered by the private Join helper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;
using ActionFailReasons = SelleZo.Sequence.HotOperations.Data.ActionResult.ActionResultReason;
using SelleZo.Sequence.HotOperations.Operations;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations.Diagnostics
{
    static class DiagnosticUtility
    {
        // Fields
        static Trace trace = new Trace("sequence.hotoperations");

        /// <summary>
        /// Returns the same instance as the private field, so every caller shares one trace source
        /// and its level settings.
        /// </summary>
        internal static Trace Trace
        {
            get { return trace; }
        }

        /// <summary>
        /// Logged as a warning with the exception attached; for example, groupId 12 gives "Group 12
        /// not found when trying to allocate it.".
        /// </summary>
        internal static void TraceAllocationGroupNotFound(int groupId, Exception ex)
        {
            // Tested first so string.Format only runs when warnings are enabled.
            if (trace.ShouldTraceWarning)
            {
                trace.TraceWarning(string.Format("Group {0} not found when trying to allocate it.", groupId), ex);
            }
        }

        /// <summary>
        /// Both messages identify the case by the runtime's master workflow instance id.
        /// </summary>
        internal static void TraceResourceGroupAllocationStatementEvaluate(IAllocationContext ctx, ResourceGroupCollection groups)
        {
            if (trace.ShouldTraceVerbose)
            {
                // groups.Any() picks the message: a list of ids such as "[Groups: 4, 9]", or a
                // note that the statement holds no groups.
                if (groups.Any())
                {
                    trace.TraceVerbose(string.Format("Workflow Instance #{0}, Evaluate AllocationStatement, [Groups: {1}]", ctx.Runtime.MasterWorkflowInstance.MasterWorkflowInstanceId, Join(groups.Select(g => g.Id))));
                }
                else
                {
                    trace.TraceVerbose(string.Format("Workflow Instance #{0}, Evaluate AllocationStatement: statement does not contain any groups for allocation", ctx.Runtime.MasterWorkflowInstance.MasterWorkflowInstanceId));
                }
            }
        }

        internal static void TraceExpressionAllocationStatementEvaluate(IAllocationContext ctx)
        {
            if (trace.ShouldTraceVerbose)
            {
                trace.TraceVerbose(string.Format("Workflow Instance #{0}, ExpressionAllocationStatementEvaluate", ctx.Runtime.MasterWorkflowInstance.MasterWorkflowInstanceId));
            }
        }

        /// <summary>
        /// Written at information level with no level check, so it formats on every plan execution.
        /// It pairs with TraceCompletedPlanExecution, which logs the same instance id and solution
        /// name.
        /// </summary>
        internal static void TraceStartingPlanExecution(HotOperationSolution solution, PlanExecutionContext planExecutionContext)
        {
            trace.TraceInformation(string.Format("Workflow Instance #{0}, Plan Execution Starting on PlanExecutor, Solution: {1}", planExecutionContext.MasterWorkflowInstanceId, solution.Name));
        }

        internal static void TraceCompletedPlanExecution(HotOperationSolution solution, PlanExecutionContext planExecutionContext)
        {
            trace.TraceInformation(string.Format("Workflow Instance #{0}, Plan Execution Completed, Solution: {1}", planExecutionContext.MasterWorkflowInstanceId, solution.Name));
        }


        internal static void HotOperationRuntimeTraceUpdateCaseAllocationStarted(IPlanExecutionResult executionResult)
        {
            if (trace.ShouldTraceVerbose)
            {
                // Frame 0 is this helper and frame 1 its caller, so the logged name is the method
                // that invoked this one.
                StackTrace stackTrace = new StackTrace(true);
                trace.TraceVerbose(string.Format("Workflow Instance #{0}, Method: {1} Starting.", executionResult.MasterWorkflowInstanceId, stackTrace.GetFrame(1).GetMethod().Name));
            }
        }

        /// <summary>
        /// Makes two independent checks. First, the verbose "Ended" line with the caller's name.
        /// Then, at information level, a failure summary written only when failedAllocations has at
        /// least one element.
        /// </summary>
        internal static void TraceUpdateCaseAllocationEnded(Guid id, long masterWorkflowInstanceId, IEnumerable<ActionResult> failedAllocations)
        {
            if (trace.ShouldTraceVerbose)
            {
                StackTrace stackTrace = new StackTrace(true);
                trace.TraceVerbose(string.Format("Workflow Instance #{0}, Method: {1} Ended.", masterWorkflowInstanceId, stackTrace.GetFrame(1).GetMethod().Name));
            }
            if (trace.ShouldTraceInformation)
            {
                if (failedAllocations.Any())
                {
                    // The summary helper reads frame 2 of its own stack. Seen from there, that
                    // frame is the method that called TraceUpdateCaseAllocationEnded.
                    TraceFailedTasksAllocations(id, masterWorkflowInstanceId, failedAllocations);
                }
            }
        }


        internal static void TracePlanExecutorExecuteCompleted(PlanExecutionContext context)
        {
            if (trace.ShouldTraceVerbose)
            {
                // Join renders each entry of the context's Allocations with ToString, separated by
                // ", ".
                trace.TraceVerbose(string.Format("Workflow Instance #{0}, PlanExecutor.Execute, [Completed for groups: {1}]", context.MasterWorkflowInstanceId, Join(context.AllocationContext.Allocations)));
            }
        }

        /// <summary>
        /// Turns the Then and Else branches of a rule into text. A group-list statement becomes its
        /// ids, an expression statement becomes a string form, and any other type or a null branch
        /// stays empty.
        /// </summary>
        internal static void TraceEvaluatingRule(PlanExecutionContext context, AllocationRule rule)
        {
            if (trace.ShouldTraceVerbose)
            {
                // Start empty so an unmatched statement type prints as an empty bracket, e.g.
                // "[Else: ]".
                string thenGroupsIds = string.Empty;
                string elseGroupsIds = string.Empty;

                // The as-cast yields null for a null branch or another statement type, which falls
                // through to the expression check.
                var thenStatement = rule.ThenStatement as ResourceGroupAllocationStatement;
                if (thenStatement != null)
                {
                    thenGroupsIds = Join(thenStatement.Groups.Select(g => g.Id));
                }
                else
                {
                    var thenExpressionStatement = rule.ThenStatement as ExpressionAllocationStatement;
                    if (thenExpressionStatement != null)
                    {
                        // For an expression statement in the Then branch, the text is the resource
                        // group expression's own string form.
                        thenGroupsIds = thenExpressionStatement.ResourceGroupExpression.ToString();
                    }
                }

                var elseStatement = rule.ElseStatement as ResourceGroupAllocationStatement;
                if (elseStatement != null)
                {
                    elseGroupsIds = Join(elseStatement.Groups.Select(g => g.Id));
                }
                else
                {
                    var elseExpressionStatement = rule.ElseStatement as ExpressionAllocationStatement;
                    if (elseExpressionStatement != null)
                    {
                        // For the Else branch, the expression statement object itself is converted
                        // to text.
                        elseGroupsIds = elseExpressionStatement.ToString();
                    }
                }

                // The condition is printed through the expression's string form, next to the rule
                // name and both branch texts.
                trace.TraceVerbose(string.Format("Workflow Instance #{0}, Rule Evaluation, [Evaluating Rule: {1}], [Condition: {2}], [Then: {3}], [Else: {4}]",
                    context.MasterWorkflowInstanceId, rule.Name, rule?.IfCondition, thenGroupsIds, elseGroupsIds));
            }
        }
    
        /// <summary>
        /// No ShouldTraceVerbose check here, so the message string is formatted on every call.
        /// </summary>
        internal static void TraceEvaluatingStopping(PlanExecutionContext context, AllocationRule rule)
        {
            trace.TraceVerbose(string.Format("Workflow Instance #{0}, Rule Evaluation Stopped, [Evaluated Rule Matched: {1}], [Condition: {2}]]", context.MasterWorkflowInstanceId, rule.Name, rule?.IfCondition));
        }


        internal static void TraceAddSolutionTaskStarting(IDynamicTaskActivityExecutionResult executionResult)
        {
            if (trace.ShouldTraceVerbose)
            {
                // Frame 1 is the caller, so the log names the method that started adding the
                // solution task.
                StackTrace stackTrace = new StackTrace(true);
                trace.TraceVerbose(string.Format("Workflow Instance #{0}, Method: {1} Starting", executionResult.MasterWorkflowInstanceId, stackTrace.GetFrame(1).GetMethod().Name));
            }
        }

        internal static void TraceAddSolutionTaskFailed(IDynamicTaskActivityExecutionResult executionResult, Exception exception)
        {
            if (trace.ShouldTraceError)
            {
                StackTrace stackTrace = new StackTrace(true);
                // Logged through TraceException with the caller's name and the exception, only
                // when error tracing is enabled.
                trace.TraceException(string.Format("Workflow Instance #{0}, Method {1} failed.", executionResult.MasterWorkflowInstanceId, stackTrace.GetFrame(1).GetMethod().Name), exception);
            }
        }

        internal static void TraceUpdateTaskAllocationFailed(Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                // No instance id is available here, so the text is fixed and the exception carries
                // the detail.
                trace.TraceException("Failed allocating Hot Tasks on Variable change.", ex);
            }
        }

        internal static void TraceAddSolutionTaskEnded(IDynamicTaskActivityExecutionResult executionResult)
        {
            if (trace.ShouldTraceVerbose)
            {
                StackTrace stackTrace = new StackTrace(true);
                trace.TraceVerbose(string.Format("Workflow Instance #{0}, Method: {1} Ended", executionResult.MasterWorkflowInstanceId, stackTrace.GetFrame(1).GetMethod().Name));
            }
        }

        internal static void TraceCreateCaseFailed(WorkflowInstance workflowInstance, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                // Uses the instance's MasterWorkflowInstanceId so the failure can be matched to
                // the other per-instance lines.
                trace.TraceException(string.Format("Workflow Instance #{0}. Failed to create new Case from workflow instance", workflowInstance.MasterWorkflowInstanceId), ex);
            }
        }

        internal static void TraceAllocationRuleEvaluationStarted(IAllocationContext ctx, SqExpression ifCondition)
        {
            if (trace.ShouldTraceVerbose)
            {
                // Identifies the instance by the master workflow instance's WorkflowInstanceId. It
                // logs through the Trace property, which returns the same field.
                Trace.TraceVerbose(string.Format("Workflow Instance #{0}, Evaluating Allocation Rule, [IfCondition: {1}], ", ctx.Runtime.MasterWorkflowInstance.WorkflowInstanceId, ifCondition));
            }
        }

        internal static void TraceAllocationRuleEvaluationResult(IAllocationContext ctx, SqExpression ifCondition, bool evalResult)
        {
            if (trace.ShouldTraceVerbose)
            {
                // Logs the boolean outcome next to the condition, so with
                // TraceAllocationRuleEvaluationStarted each rule's start and result can be paired.
                Trace.TraceVerbose(string.Format("Workflow Instance #{0}, Evaluated Allocation, [result: {1}], [IfCondition: {2}]", ctx.Runtime.MasterWorkflowInstance.WorkflowInstanceId, evalResult, ifCondition));
            }
        }

        internal static void TraceHotOperationsSolutionNotFoundInCurrentExecutionContext(ActivityInstance activityInstance)
        {
            // Written as an error event with no level check. The format string and the activity id
            // are passed to TraceErrorEvent as separate arguments, not pre-formatted.
            trace.TraceErrorEvent("An operation requires an HotOperations Solution could not run because a Solution was not found in the current execution. ActivityInstance: {0}", activityInstance.Id);
        }

        internal static void TraceNewMasterWorkflowExecutionStarted(WorkflowInstance workflowInstance)
        {
            if (trace.ShouldTraceVerbose)
            {
                // Uses workflowInstance.Id as the instance number.
                Trace.TraceVerbose(string.Format("Workflow Instance #{0}, Master Workflow Executing", workflowInstance.Id));
            }
        }

        internal static void TraceReturnDynamicTaskFailed(string solutionName, long dynamicTaskId, int teamLeaderId, string message)
        {
            // Placeholders {0} to {3} take task id, team leader id, solution name and message, so
            // the arguments are listed in that order rather than in parameter order.
            trace.TraceErrorEvent("Returning Dynamic Task {0} by User {1} in HotOperations Solution {2} has failed with the following error: {3}",
                dynamicTaskId, teamLeaderId, solutionName, message);
        }

        internal static void TraceFetchDynamicTaskForUserFailed(string solutionName, long dynamicTaskId, int userId, string message)
        {
            trace.TraceErrorEvent("Fetching Dynamic Task {0} for User {1} in HotOperations Solution {2} has failed with the following error: {3}.",
                dynamicTaskId, userId, solutionName, message);
        }

        internal static void TraceWorkflowExecutionListener(string method, long workflowInstanceId)
        {
            // No level check; method is free text supplied by the caller and is printed after the
            // instance number.
            trace.TraceVerbose(string.Format("Workflow Instance #{0}, {1}", workflowInstanceId, method));
        }

        internal static void TraceAssignDynamicTaskToUserBuildInCommandExecuting(string solutionName, int groupId, int userId, long dynamicTaskId)
        {
            // Information level with no flag check; the four values are passed as separate format
            // arguments.
            trace.TraceInformation("Executing Assign Dynamic Task to User; Solution {0}, To Group {1}, To UserId {2}, Dynamic Task Id {3}",
                solutionName, groupId, userId, dynamicTaskId);
        }

        internal static void TraceOnMasterWorkflowInstanceStarted(WorkflowInstance workflowInstance)
        {
            // Uses workflowInstance.Id as the instance number and runs without a level check.
            Trace.TraceVerbose(string.Format("Workflow Instance #{0}, Allocating new case", workflowInstance.Id));
        }

        internal static void TraceAssignDynamicTaskToUserFailed(string solutionName, int groupId, int userId, long dynamicTaskId, string message)
        {
            // Placeholders take, in order, the task instance id, user id, solution name and error
            // message.
            trace.TraceErrorEvent("Assignment of Dynamic Task Instance {0} to user id {1} in Solution {2} has failed with the following error {3}",
                dynamicTaskId, userId, solutionName, message);
        }

        internal static void WorkflowExecutionListenerStartExecutePlan(WorkflowInstance workflowInstance, bool forcePlanExecution, IEnumerable<WorkflowVariable> modifiedVariables)
        {
            if (trace.ShouldTraceVerbose)
            {
                // Variable names are joined: two modified variables A and B print as
                // "[modifiedVariables A, B]", and an empty sequence prints an empty list.
                Trace.TraceVerbose(string.Format("Workflow Instance #{0}, Initiating Plan Execution on Listener, [forcePlanExecution {1}], [modifiedVariables {2}]", 
                    workflowInstance.Id, forcePlanExecution, Join(modifiedVariables.Select(m => m.Name))));
            }
        }

        internal static void WorkflowExecutionListenerStartExecutePlanShouldExecuteWith(WorkflowInstance workflowInstance, IEnumerable<WorkflowVariable> modifiedVariables)
        {
            if (trace.ShouldTraceVerbose)
            {
                // Only the names of the modified variables are logged, joined with ", ".
                Trace.TraceVerbose(string.Format("Workflow Instance #{0}, WorkflowExecutionListener.ExecutePlan, [Variables: {1}]",
                    workflowInstance.Id, Join(modifiedVariables.Select(d => d.Name))));
            }
        }

        /// <summary>
        /// Separator is a comma and a space, so items 3 and 7 give "3, 7". An empty sequence gives
        /// an empty string, and a null element would throw in ToString.
        /// </summary>
        private static string Join<T>(IEnumerable<T> list)
        {
            return string.Join(", ", list.Select(d => d.ToString()));
        }

        /// <summary>
        /// Projects each ActionResult into a TaskActionResult that is marked Failed when Reason is
        /// not None. It then lists only the failed ones under a header naming the solution and
        /// instance.
        /// </summary>
        private static void TraceFailedTasksAllocations(Guid solutionId, long? workflowInstanceId, IEnumerable<ActionResult> failedAllocations)
        {
            // Captured here so that frame 2 names the caller two levels up. Calling this method
            // through another helper would shift that index.
            StackTrace stackTrace = new StackTrace(true);

            // Lazy projection; it is enumerated only by the foreach below.
            IEnumerable<TaskActionResult> ActionResult = failedAllocations.Select(
                ar => new TaskActionResult
                {
                    TaskId = ar.Id,
                    Status = ar.Reason.ToString(),
                    Failed = ar.Reason != ActionFailReasons.None,
                });

            var traceMessage = new System.Text.StringBuilder();
            // Each header line ends with a newline followed by a space, so the next line starts
            // with that space before its tab.
            traceMessage.AppendFormat("Failed while allocating Case at: {0}\n ", stackTrace.GetFrame(2).GetMethod().Name);
            traceMessage.AppendFormat("\tSolutionId: {0}\n ", solutionId);
            traceMessage.AppendFormat("\tWorkflow Instance: {0}\n ", workflowInstanceId);

            // Entries whose Reason is None are skipped, so the header can appear with no task
            // lines if no entry failed.
            foreach (var ta in ActionResult.Where(a => a.Failed))
            {
                // Each failed task gets its own line, ended by AppendLine, showing its id and the
                // reason enum name.
                traceMessage.AppendFormat("\t\tTaskId: {0}, Reason: {1}", ta.TaskId, ta.Status);
                traceMessage.AppendLine();
            }
            
            // Logged at information level as one multi-line message.
            trace.TraceInformation(traceMessage.ToString());
        }
    }
}
