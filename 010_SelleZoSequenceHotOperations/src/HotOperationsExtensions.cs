/*
 * Extension helpers that read plan options, find a solution by id or by activity instance, and
 * check a user's group-manager role. The activity-instance lookups go from the instance's engine
 * to the hot-operation runtime and ask it for the solution state of the master workflow. The Try
 * forms return false when no state or solution is found, while the plain forms trace and throw.
 */
using System;
using System.Linq;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.Diagnostics;
using SelleZo.Sequence.HotOperations.Utility;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations
{
	public static class HotOperationsExtensions
    {
		internal static Plan GetDefaultPlan(this HotOperationSolution solution)
		{
			// Single throws unless exactly one plan is marked default; OnCreated adds one such
			// plan.
			return solution.Plans.Single(p => p.IsDefault);
		}

		/// <summary>
		/// Copies each rule set's stop-on-first-match flag into the execution options;
		/// AllocationContext.StopEvaluation reads the allocation flag.
		/// </summary>
		internal static PlanExecutionOptions CreateOptions(this Plan plan)
		{
			return new PlanExecutionOptions
			{
				StopAllocationEvaluationOnFirstMatch = plan.AllocationRuleSet.StopEvaluationOnFirstMatch,
				StopPrioritizationEvaluationOnFirstMath = plan.PrioritizationRuleSet.StopEvaluationOnFirstMatch
			};
		}

		internal static HotOperationSolution GetHotOperationSolution(this IWorkflowDefinitionService service, Guid solutionId)
		{
			Solution solution;
			if (service.TryGetSolution(solutionId, out solution))
			{
				// A solution of another type yields null here, the same as an unknown id.
				return solution as HotOperationSolution;
			}
			return null;
		}

		internal static bool IsGroupManager(this HotOperationSolution solution, int groupId, int userId)
		{
			// Checks the fixed role name HotOpsGroupManager in the given group through the
			// runtime's resource group manager.
			return 
				solution.Context.Provider.GetService<IHotOperationRuntimeInternal>()
				.ResourceGroupManager.IsUserInRole(groupId, "HotOpsGroupManager", userId);
		}

		internal static HotOperationSolution GetHotOperationSolution(this ActivityInstance activityInstance)
		{
			HotOperationSolution hotOperationSolution;
			if (!TryGetHotOperationSolution(activityInstance, out hotOperationSolution))
			{
				DiagnosticUtility.TraceHotOperationsSolutionNotFoundInCurrentExecutionContext(activityInstance);
				throw ThrowUtil.SolutionNotFoundForActivityInstance(activityInstance.Id);
			}
			return hotOperationSolution;
		}

		internal static bool TryGetHotOperationSolution(this ActivityInstance activityInstance, out HotOperationSolution hotOperationSolution)
		{
			hotOperationSolution = null;

			var hotOperationRuntime = activityInstance.WorkflowInstance.Engine.GetService<IHotOperationRuntimeInternal>();
			var solutionState = hotOperationRuntime.GetSolutionState(activityInstance.WorkflowInstance.MasterWorkflowInstance.Workflow);
			if (solutionState == null || solutionState.Solution == null)
			{
                return false;
			}
            hotOperationSolution = solutionState.Solution;
            return true;
		}

		internal static Guid GetHotOperationSolutionId(this ActivityInstance activityInstance)
		{
			return activityInstance.GetHotOperationSolution().Id;
		}

		internal static bool TryGetHotOperationSolutionId(this ActivityInstance activityInstance, out Guid solutionId)
		{
			// solutionId stays Guid.Empty whenever false is returned.
			solutionId = Guid.Empty;
			HotOperationSolution solution;
			if (activityInstance.TryGetHotOperationSolution(out solution))
			{
				solutionId = solution.Id;
				return true;
			}
			return false;
		}
	}
}
