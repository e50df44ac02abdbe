using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands.Utility;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Extensions;

namespace SelleZo.Sequence.BuiltInCommands.Commands
{
    #region class ChangeProcessOwnerCommand

    /// <summary>
    /// Class for change WF instance owner
    /// </summary>
    [BuiltInCommandServiceAttribute]
    public sealed class ChangeProcessOwnerCommand
    {
        #region class ChangeProcessOwnerCommandResult

        /// <summary>
        /// Result of <see cref="ChangeProcessOwnerCommand.ChangeProcessOwner"/> method.
        /// </summary>
        public sealed class ChangeProcessOwnerCommandResult
        {
            /// <summary>
            /// Gets or sets the workflow instance id.
            /// </summary>
            /// <value>The workflow instance id.</value>
            public long WorkflowInstanceId { get; set; }

            /// <summary>
            /// Gets or sets the old user id.
            /// </summary>
            /// <value>The old user id.</value>
            public int OldUserId { get; set; }

            /// <summary>
            /// Gets or sets the new user id.
            /// </summary>
            /// <value>The new user id.</value>
            public int NewUserId { get; set; }
        }

        #endregion //class ChangeProcessOwnerCommandResult

        /// <summary>
        /// Changes the process owner.
        /// </summary>
        /// <param name="newOwnerId">The new owner id.</param>
        /// <param name="workflowInstanceId">Id of the target workflow instance.</param>
        /// <returns></returns>
        [RsCategory("CmCommandCategoryCategoryProcessOperations"), RsDisplayName("CmChangeProcessOwnerCommandDisplayName"), RsDescription("CmChangeProcessOwnerCommandDescription"), BuiltInCommandOperation()]
        public ChangeProcessOwnerCommandResult ChangeProcessOwner(int newOwnerId, [RsDescription("CmChangeProcessOwnerCommandWorkflowInstanceIdInputDescription")]long workflowInstanceId)
        {
            // When no activity is executing, ctx is null and the target instance is always loaded
            // through the execution service.
            var ctx = ActivityExecutionContext.Current;
            var engine = WorkflowRuntime.Engine;

            WorkflowInstance targetInstance = null;
            int oldOwnerId;

            #region validations
            // Zero is rejected explicitly; negative ids are not checked here and are passed on to
            // the lookup.
            if (workflowInstanceId == 0)
            {
                throw ThrowUtil.ChangeWorkflowInstanceOwnerActivityTargetWorkflowInstanceIdCannotBeZero();
            }

            if (newOwnerId == 0)
            {
                throw ThrowUtil.ChangeWorkflowInstanceOwnerActivityNewOwnerIdCannotBeZero();
            }
            #endregion validations

            // The running instance is reused when it is the target, so the change applies to the
            // same object the current activity holds instead of a separately loaded copy.
            if (ctx == null || workflowInstanceId != ctx.WorkflowInstance.Id)
            {
                targetInstance = engine.GetService<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId);
            }
            else
            {
                targetInstance = ctx.WorkflowInstance;
            }

            // Read before the change so the result can report the previous owner.
            oldOwnerId = targetInstance.OwnedById;

            // The new owner must resolve to an existing user; an unknown id fails before anything
            // is modified.
            var newUser = engine.GetServiceWithCheck<IObsService>().GetUserByUserId(newOwnerId);
            if (newUser == null)
            {
                throw ThrowUtil.ChangeWorkflowInstanceOwnerActivityNewOwnerDoesNotExist(newOwnerId);
            }

            // The ownership change runs with security checks lifted, so the caller's own
            // permissions on the target instance are not consulted.
            using (SecurityManager.Unrestricted())
            {
                WorkflowExecutor.GetExecutor(targetInstance).ChangeInstanceOwner(newUser);
            }

            // The result echoes the requested ids, so NewUserId is the input value, not one read
            // back from the instance.
            return new ChangeProcessOwnerCommandResult { WorkflowInstanceId = workflowInstanceId, NewUserId = newOwnerId, OldUserId = oldOwnerId };
        }

    }
    #endregion //class ChangeProcessOwnerCommand

}
