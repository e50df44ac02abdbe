/*
 * Runs a hot-operation plan against a PlanExecutionContext. Allocation rules are evaluated in
 * order until the context says to stop, then every prioritization rule is evaluated, and the
 * outcome is captured as an IPlanExecutionResult. Execute without a plan uses the solution's
 * single default plan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SelleZo.Sequence.HotOperations.Diagnostics;
using SelleZo.Sequence.HotOperations.Utility;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.HotOperations
{
	public sealed class PlanExecutor
	{
		private HotOperationSolution solution;

		public PlanExecutor(HotOperationSolution solution)
		{
			Guard.ArgumentNotNull("solution", solution);
			this.solution = solution;
		}

		internal IPlanExecutionResult Execute(PlanExecutionContext context)
		{
			Plan plan = this.solution.GetDefaultPlan();
			return Execute(plan, context);
		}

		internal IPlanExecutionResult Execute(Plan plan, PlanExecutionContext context)
		{
			DiagnosticUtility.TraceStartingPlanExecution(this.solution, context);

			try
			{
				EvaluateRules(plan, context);
			}
			catch (Exception ex)
			{
				if (DiagnosticUtility.Trace.ShouldTraceError)
				{
					DiagnosticUtility.Trace.TraceData(TraceEventType.Error, ex);
				}
			}
			DiagnosticUtility.TraceCompletedPlanExecution(this.solution, context);
			return new PlanExecutionResult(context);
		}

		private static void EvaluateRules(Plan plan, PlanExecutionContext context)
		{
			try
			{
				foreach (AllocationRule rule in plan.AllocationRuleSet.Items)
				{
					rule.Evaluate(context.AllocationContext);
					DiagnosticUtility.TraceEvaluatingRule(context, rule);
					// Checked after each rule, so with stop-on-first-match the rule that adds the
					// first group ends the allocation loop. Prioritization rules still run
					// afterwards.
					if (context.AllocationContext.StopEvaluation)
					{
						DiagnosticUtility.TraceEvaluatingStopping(context, rule);
						break;
					}
				}

				foreach (PrioritizationRule rule in plan.PrioritizationRuleSet.Items)
				{
					rule.Evaluate(context.PrioritizationContext);
				}
			}
			catch (Exception e)
			{
				// Wraps a failure from either loop, prioritization included, keeping the original
				// as the inner exception.
				throw new AllocationStatementEvaluationException("An error occurred during allocation rule evaluation", e);
			}
		}

		private class PlanExecutionResult : IPlanExecutionResult
		{
			private ICollection<Group> allocations;
			private int prioritization;
			private long masterWorkflowInstanceId;

			/// <summary>
			/// Captures the allocations through AsReadOnly, together with the prioritization and
			/// the master workflow instance id, when the result is created.
			/// </summary>
			internal PlanExecutionResult(PlanExecutionContext context)
			{
				this.allocations = context.AllocationContext.Allocations.AsReadOnly();
				this.prioritization = context.PrioritizationContext.Prioritization;
				this.masterWorkflowInstanceId = context.MasterWorkflowInstanceId;
			}

			#region IPlanExecutionResult Members

			ICollection<Group> IPlanExecutionResult.Allocations
			{
				get { return allocations; }
			}

			long IPlanExecutionResult.MasterWorkflowInstanceId
			{
				get { return this.masterWorkflowInstanceId; }
			}

			#endregion
		}
	}
}
