/*
 * Moves a workflow instance to a named stage and reports the old and new stage names. When the id
 * matches the current activity context, the running instance is used; otherwise the instance is
 * loaded through the workflow execution service. The requested name is matched case-insensitively
 * against the stage set named by the instance's workflow. The set's own spelling is what gets
 * applied and returned. The change runs under unrestricted security.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands.Utility;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.BuiltInCommands.Commands
{
    /// <summary>
    /// Class for change WF instance stage
    /// </summary>
    [BuiltInCommandServiceAttribute]
    public sealed class ChangeProcessStageCommand
    {
        /// <summary>
        /// Result of <see cref="ChangeProcessStageCommand.ChangeProcessStage"/> method.
        /// </summary>
        public sealed class ChangeProcessStageCommandResult
        {
            /// <summary>
            /// Gets or sets the workflow instance id.
            /// </summary>
            /// <value>The workflow instance id.</value>
            public long WorkflowInstanceId { get; set; }

            /// <summary>
            /// Gets or sets the OLD stage.
            /// </summary>
            /// <value>The old stage.</value>
            public string OldStage { get; set; }

            /// <summary>
            /// Gets or sets the NEW stage.
            /// </summary>
            /// <value>The new stage.</value>
            public string NewStage { get; set; }
        }

        /// <summary>
        /// Changes the process stage.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        /// <param name="newStage">The new stage.</param>
        /// <returns></returns>
        [RsCategory("CmCommandCategoryCategoryProcessOperations"), RsDisplayName("CmChangeProcessStageCommandDisplayName"), RsDescription("CmChangeProcessStageCommandDescription"), BuiltInCommandOperation()]
        public ChangeProcessStageCommandResult ChangeProcessStage([RsDescription("CmChangeProcessStageCommandWorkflowInstanceIdInputDescription")]long workflowInstanceId, [RsDescription("CmChangeProcessStageCommandNewStageInputDescription")]string newStage)
        {
            // Null when called outside an activity execution; the lookup below then always goes
            // through the execution service.
            var ctx = ActivityExecutionContext.Current;
            var engine = WorkflowRuntime.Engine;

            WorkflowInstance targetInstance = null;
            string oldStage;

            #region validations
            // Only zero is rejected here; negative ids pass on to the lookup.
            if (workflowInstanceId == 0)
            {
                throw ThrowUtil.ChangeProcessStageTargetWorkflowInstanceIdCannotBeZero();
            }
            #endregion validations

            if (ctx == null || workflowInstanceId != ctx.WorkflowInstance.Id)
            {
                targetInstance = engine.GetService<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId);
            }
            else
            {
                targetInstance = ctx.WorkflowInstance;
            }

            // Captured before SetStage so the result reports the stage the instance had on entry.
            oldStage = targetInstance.Stage;
            var workflow = targetInstance.Workflow;

            // A workflow with no stage set name cannot have any stage, so this case is reported
            // the same way as an unknown stage.
            if (string.IsNullOrEmpty(workflow.Stages.StageSetName))
            {
                throw ThrowUtil.ChangeProcessStageNewStageDoesNotExist(newStage);
            }

            var stageCollection = WorkflowStageItemSet.GetStageItemSet(workflow.Stages.StageSetName, targetInstance.Engine);
            if (stageCollection == null)
            {
                throw ThrowUtil.ChangeProcessStageNewStageDoesNotExist(newStage);
            }
            // Ordinal, case-insensitive match: "approved" finds an item named "Approved"; if names
            // differ only by case, the first one in the set wins.
            var stage = stageCollection.Items.FirstOrDefault(item => item.Name.Equals(newStage, StringComparison.OrdinalIgnoreCase));
            if (stage == null)
            {
                throw ThrowUtil.ChangeProcessStageNewStageDoesNotExist(newStage);
            }
            // Replaces the caller's spelling with the set's, so "approved" is stored and returned
            // as "Approved".
            newStage = stage.Name;

            using (SecurityManager.Unrestricted())
            {
                WorkflowExecutor.GetExecutor(targetInstance).SetStage(newStage);
            }

            return new ChangeProcessStageCommandResult { WorkflowInstanceId = workflowInstanceId, NewStage = newStage, OldStage = oldStage };
        }
    }
}
