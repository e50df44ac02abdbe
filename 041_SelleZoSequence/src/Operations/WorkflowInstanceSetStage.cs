/*
 * Implements the set-stage operation. The context carries a stage name to the singleton handler.
 * The handler's policies are the ExecuteInstance authorization check followed by a stage
 * validation policy. Execute resolves the name to a stage item in the workflow's stage set and
 * calls SetStageInternal. A null or empty name skips both the validation and the lookup, so the
 * stage is set to null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.SequenceTypes;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Operations
{
    #region WorkflowInstanceSetStageOperationContext

    internal sealed class WorkflowInstanceSetStageOperationContext : WorkflowInstanceActionOperationContext
    {
        readonly string stage;

        internal WorkflowInstanceSetStageOperationContext(WorkflowInstance workflowInstance, string stage)
            : base(WorkflowInstanceSetStageOperationHandler.Instance, workflowInstance)
        {
            this.stage = stage;
        }

        internal string Stage { get { return stage; } }
    }

    #endregion

    #region WorkflowInstanceSetStageOperationHandler

    internal sealed class WorkflowInstanceSetStageOperationHandler : WorkflowInstanceActionOperationHandler<WorkflowInstanceSetStageOperationContext>
    {
        static readonly WorkflowInstanceSetStageOperationHandler instance = new WorkflowInstanceSetStageOperationHandler();

        private readonly ReadOnlyCollection<IOperationPolicy> policies;

        WorkflowInstanceSetStageOperationHandler()
        {
            List<IOperationPolicy> policies = new List<IOperationPolicy>();

            // Authorization comes first in the policy list, with stage validation after it.
            policies.Add(new WorkflowAuthorizationPolicy(WorkflowRuntimeAuthorizedActions.ExecuteInstance));
            policies.Add(WorkflowInstanceSetStageOperationPolicy.Instance);

            this.policies = policies.AsReadOnly();
        }

        public override ReadOnlyCollection<IOperationPolicy> Policies { get { return policies; } }

        internal static WorkflowInstanceSetStageOperationHandler Instance { get { return instance; } }

        protected override void Execute(WorkflowInstanceSetStageOperationContext operationContext)
        {
            WorkflowStageItem stage = null;

            string stageName = operationContext.Stage;

            // A null or empty name leaves stage null, which clears the instance's stage.
            if (!string.IsNullOrEmpty(stageName))
            {
                // Repeats the lookups the validation policy already made, so here the stage set
                // and the named item are expected to exist.
                stage = WorkflowStageItemSet.GetStageItemSet(operationContext.WorkflowInstance.Workflow.Stages.StageSetName, operationContext.WorkflowInstance.Engine).Items[stageName];
            }

            operationContext.WorkflowInstance.SetStageInternal(stage);
        }

        private class WorkflowInstanceSetStageOperationPolicy : OperationPolicy<WorkflowInstanceSetStageOperationContext>
        {
            private WorkflowInstanceSetStageOperationPolicy()
            {
            }

            internal static WorkflowInstanceSetStageOperationPolicy Instance { get { return instance; } }

            /// <summary>
            /// A null or empty stage passes with no checks. Otherwise the name is validated in
            /// order, and the first failure sets its exception and returns false. The failures are:
            /// the workflow has no stage set name, no stage set has that name, or the set has no
            /// item with the stage name. For example, stage "Review" in a set without "Review"
            /// fails at the third check.
            /// </summary>
            protected override bool CheckAccess(WorkflowInstanceSetStageOperationContext operationContext, ref Exception exception)
            {
                string stage = operationContext.Stage;

                if (!string.IsNullOrEmpty(stage))
                {
                    string stageSetName = operationContext.WorkflowInstance.Workflow.Stages.StageSetName;

                    if (string.IsNullOrEmpty(stageSetName))
                    {
                        exception = ThrowUtilEx.WorkflowDoesNotSupportStages(operationContext.WorkflowInstance.Workflow);
                        return false;
                    }

                    WorkflowStageItemSet stageSet = WorkflowStageItemSet.GetStageItemSet(stageSetName, operationContext.WorkflowInstance.Engine);

                    if (stageSet == null)
                    {
                        exception = ThrowUtilEx.WorkflowStageItemSetDoesNotExist(stageSetName);
                        return false;
                    }

                    if (stageSet.Items[stage] == null)
                    {
                        exception = ThrowUtilEx.UnknownWorkflowStage(stage, stageSetName);
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Static field initializers run before Instance is first read, so declaring this field
            /// after the property is harmless.
            /// </summary>
            private static WorkflowInstanceSetStageOperationPolicy instance = new WorkflowInstanceSetStageOperationPolicy();
        }
    }

    #endregion
}
