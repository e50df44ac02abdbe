/*
 * Redirects a workflow instance only when its executor reports that a redirect is allowed, and
 * returns nothing either way. The current context's instance is used when the id matches;
 * otherwise it is fetched through the workflow execution service.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands.Utility;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Extensions;

namespace SelleZo.Sequence.BuiltInCommands.Commands
{
    /// <summary>
    /// Class for redirect WF instance
    /// </summary>
    [BuiltInCommandService()]
    public sealed class RedirectProcessCommand
    {
        #region Operations

        /// <summary>
        /// Redirects the process.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        [RsCategory("CmCommandCategoryCategoryProcessOperations"), RsDisplayName("CmRedirectProcessCommandDisplayName"), RsDescription("CmRedirectProcessCommandDescription")]
        [BuiltInCommandOperation()]
        public void RedirectProcess([RsDescription("CmRedirectWorkflowInstanceCommandWorkflowInstanceIdInputDescription")]long workflowInstanceId)
        {
            var ctx = ActivityExecutionContext.Current;
            var engine = WorkflowRuntime.Engine;

            WorkflowInstance targetInstance = null;

            #region validations
            // Unlike the stage and owner commands, negative ids are rejected here as well as zero.
            if (workflowInstanceId <= 0)
            {
                throw ThrowUtil.RedirectWorkflowTargetWorkflowInstanceIdLessOrEqualToZero();
            }
            #endregion validations

            // Without an activity context, or for another instance, the instance is loaded by id
            // instead of reusing the running one.
            if (ctx == null || workflowInstanceId != ctx.WorkflowInstance.Id)
            {
                targetInstance = engine.GetService<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId);
            }
            else
            {
                targetInstance = ctx.WorkflowInstance;
            }

            var executor = WorkflowExecutor.GetExecutor(targetInstance);

            // When the executor refuses, the call returns silently, and the caller gets no sign
            // that nothing happened.
            if (executor.CanRedirectInstance())
            {
                executor.RedirectInstance();
            }
        }
        #endregion Operations
    }
}
