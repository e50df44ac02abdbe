namespace SelleZo.Sequence.HotOperations.BuiltInCommands.Commands
{
    using SelleZo.Sequence.BuiltInCommands;
    using SelleZo.Sequence.HotOperations;
    using SelleZo.Sequence.HotOperations.ComponentModel;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// Builtin Command to execute the selected HotOperation plan based on the workflow instance identifier.
    /// </summary>
    [BuiltInCommandService]
    public sealed class ExecutePlanBuiltinCommand
    {
        /// <summary>
        /// Executes the HotOperations plan based on the workflow instance identifier.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance identifier.</param>
        [BuiltInCommandOperation]
        [RsCategory("CmCommandCategoryHotOperations")]
        [RsDisplayName("CmExecutePlanDisplayName")]
        [RsDescription("CmExecutePlanDescription")]
        public void ExecutePlan(long workflowInstanceId)
        {
            var context = ActivityExecutionContext.Current;
            // Outside a workflow activity there is no context, and the command does nothing.
            if (context == null)
            {
                return;
            }

            // If the information workflow is executing this code
            // load the information of process workflow, otherwise
            // use the current information of the process instance.
            var workflowInstance = context.WorkflowInstance.Id == workflowInstanceId ?
                context.WorkflowInstance :
                LoadWorkflowInstance(context, workflowInstanceId);

            // The engine of the resolved instance is used, which may differ from the current one
            // when another instance was loaded.
            var runtime = workflowInstance.Engine.GetService<IHotOperationRuntimeInternal>();
            // The solution comes from the master instance's workflow; a workflow with no solution
            // state makes the command a no-op.
            var solution = runtime.GetSolutionState(workflowInstance.MasterWorkflowInstance.Workflow)?.Solution;
            if (solution == null)
            {
                return;
            }

            // Always runs the solution's default plan with its own options.
            var executionContext = new PlanExecutionContext(workflowInstance, solution.GetDefaultPlan().CreateOptions());
            var executor = new PlanExecutor(solution);
            var result = executor.Execute(executionContext);

            // Allocation is updated only after the plan fully executes; an exception in Execute
            // leaves it unchanged.
            runtime.UpdateCaseAllocation(solution, result);
        }

        /// <summary>
        /// Loads the workflow instance.
        /// </summary>
        /// <param name="context">The activity execution context.</param>
        /// <param name="workflowInstanceId">The workflow instance identifier.</param>
        private static WorkflowInstance LoadWorkflowInstance(ActivityExecutionContext context, long workflowInstanceId)
        {
            var executionService = context.WorkflowInstance.Engine.GetService<IWorkflowExecutionService>();
            return executionService.GetWorkflowInstance(workflowInstanceId);
        }
    }
}
