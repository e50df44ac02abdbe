/*
 * Watches the engine's workflow executions and, for master workflows of registered solutions,
 * creates a solution case and reruns the solution's default allocation plan. Registered solutions
 * live in a Guid-keyed cache guarded by a ReaderWriterLock: RegisterSolution and
 * UnregisterSolution take the writer lock, and every lookup takes the reader lock. Start must be
 * called for anything to happen. It hooks WorkflowInstanceExecuting, whose handler attaches a
 * one-shot Executed handler to each master instance. The plan then runs when that instance raises
 * Executed: always for a new instance, and otherwise only on relevant variable changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.HotOperations.Diagnostics;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations
{
	internal sealed class WorkflowExecutionListener
	{
		private readonly HotOperationRuntime runtime;
		/// <summary>
		/// Entries are keyed by the reference's ToId at registration but looked up by a workflow's
		/// Space.Id, so a solution is found only when those two Guids match.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<System.Guid, HotOperationSolutionState> solutionStateCache;
		private readonly System.Threading.ReaderWriterLock solutionStateCacheReaderWriterLock;

		internal WorkflowExecutionListener(HotOperationRuntime runtime)
		{
			this.runtime = runtime;
			this.solutionStateCache = new Dictionary<Guid, HotOperationSolutionState>();
			this.solutionStateCacheReaderWriterLock = new System.Threading.ReaderWriterLock();
		}

		internal void Start()
		{
			// When the engine has no IWorkflowExecutionService, Start does nothing and no solution
			// is ever acted on.
			IWorkflowExecutionService engineWorkflowExecutionService = runtime.Engine.GetService<IWorkflowExecutionService>();
			if (engineWorkflowExecutionService != null)
			{
				engineWorkflowExecutionService.WorkflowInstanceExecuting += OnWorkflowInstanceExecuting;
			}
		}

		internal void Stop()
		{
			IWorkflowExecutionService engineWorkflowExecutionService = runtime.Engine.GetService<IWorkflowExecutionService>();
			if (engineWorkflowExecutionService != null)
			{
				// Removal works because delegates built from the same instance method compare
				// equal.
				engineWorkflowExecutionService.WorkflowInstanceExecuting -= OnWorkflowInstanceExecuting;
			}
		}

		internal void RegisterSolution(HotOperationSolution solution)
		{
			// Solutions whose MasterWorkflow is not an ActiveWorkflowReference are neither cached
			// nor reported.
			ActiveWorkflowReference workflowReference = solution.MasterWorkflow as ActiveWorkflowReference;
			if (workflowReference != null)
			{
				// A timeout of -1 waits for the lock without limit.
				this.solutionStateCacheReaderWriterLock.AcquireWriterLock(-1);
				try
				{
					// A second registration for the same Guid keeps the first state.
					if (!this.solutionStateCache.ContainsKey(workflowReference.ToId))
						this.solutionStateCache.Add(workflowReference.ToId, new HotOperationSolutionState(solution));
				}
				finally
				{
					this.solutionStateCacheReaderWriterLock.ReleaseWriterLock();
				}
			}
		}

		internal void UnregisterSolution(HotOperationSolution solution)
		{
			ActiveWorkflowReference workflowReference = solution.MasterWorkflow as ActiveWorkflowReference;
			if (workflowReference != null)
			{
				this.solutionStateCacheReaderWriterLock.AcquireWriterLock(-1);
				try
				{
					this.solutionStateCache.Remove(workflowReference.ToId);
				}
				finally
				{
					this.solutionStateCacheReaderWriterLock.ReleaseWriterLock();
				}
			}
		}

		internal HotOperationSolutionState GetState(Workflow masterWorkflow)
		{
			HotOperationSolutionState state = null;

			this.solutionStateCacheReaderWriterLock.AcquireReaderLock(-1);
			try
			{
				// Returns null when no solution is registered for the workflow's Space.Id.
				solutionStateCache.TryGetValue(masterWorkflow.Space.Id, out state);
			}
			finally
			{
				this.solutionStateCacheReaderWriterLock.ReleaseReaderLock();
			}

			return state;
		}

		private void OnWorkflowInstanceExecuting(object sender, WorkflowInstanceEventArgs e)
		{
			var workflowInstance = e.WorkflowInstance;

			// Instances of workflows without a registered solution are ignored.
			if (this.IsMasterWorkflow(workflowInstance.Workflow))
			{
				DiagnosticUtility.TraceNewMasterWorkflowExecutionStarted(workflowInstance);

				// A set UpdatedAt marks an instance that has run before. A null one marks a new
				// instance, which gets its case created now and a forced plan run on its next
				// Executed event.
				if (workflowInstance.UpdatedAt != null)
				{
					workflowInstance.Executed += this.OnWorkflowInstanceExecuted;
				}
				else
				{
					this.OnMasterWorkflowInstanceStarted(e.WorkflowInstance);
					workflowInstance.Executed += this.OnWorkflowInstanceStarted;
				}
			}
		}

		private void OnWorkflowInstanceStarted(object sender, WorkflowInstanceExecutedEventArgs e)
		{
			var workflowInstance = (WorkflowInstance)sender;
			// Detaching first keeps the handler one-shot for this instance.
			workflowInstance.Executed -= this.OnWorkflowInstanceStarted;

			DiagnosticUtility.TraceWorkflowExecutionListener("OnWorkflowInstanceStarted", workflowInstance.Id);
			this.ExecutePlan(workflowInstance, true, new WorkflowVariable[] { });
		}

		private void OnWorkflowInstanceExecuted(object sender, WorkflowInstanceExecutedEventArgs e)
		{
			var workflowInstance = (WorkflowInstance)sender;
			workflowInstance.Executed -= this.OnWorkflowInstanceExecuted;

			DiagnosticUtility.TraceWorkflowExecutionListener("OnWorkflowInstanceExecuted", workflowInstance.Id);
			// A null ModifiedVariables is treated as no changes, so ExecutePlan does nothing.
			this.ExecutePlan(workflowInstance, false, e.ModifiedVariables ?? new WorkflowVariable[] { });
		}

		/// <summary>
		/// An exception from AddSolutionCase is traced and then rethrown to the engine. The reader
		/// lock is released in the finally block.
		/// </summary>
		private void OnMasterWorkflowInstanceStarted(WorkflowInstance workflowInstance)
		{
			this.solutionStateCacheReaderWriterLock.AcquireReaderLock(-1);

			try
			{
				HotOperationSolutionState state;
				if (this.solutionStateCache.TryGetValue(workflowInstance.Workflow.Space.Id, out state))
				{
					var runtimeInternal = runtime.Engine.GetService<IHotOperationRuntimeInternal>();
					try
					{
						DiagnosticUtility.TraceOnMasterWorkflowInstanceStarted(workflowInstance);
						runtimeInternal.AddSolutionCase(state.Solution, workflowInstance.Id);
					}
					catch (Exception exc)
					{
						DiagnosticUtility.TraceCreateCaseFailed(workflowInstance, exc);
						throw;
					}
				}
			}
			finally
			{
				this.solutionStateCacheReaderWriterLock.ReleaseReaderLock();
			}
		}

		private void ExecutePlan(WorkflowInstance workflowInstance, bool forcePlanExecution, IEnumerable<WorkflowVariable> modifiedVariables)
		{
			DiagnosticUtility.WorkflowExecutionListenerStartExecutePlan(workflowInstance, forcePlanExecution, modifiedVariables);

			// Without force and with no modified variables, the method returns without taking the
			// lock.
			if (forcePlanExecution || modifiedVariables.Any())
			{
				this.solutionStateCacheReaderWriterLock.AcquireReaderLock(-1);

				try
				{
					HotOperationSolutionState state;
					// IsMasterWorkflow released its lock earlier, so a solution unregistered in
					// between is simply not found here and nothing runs.
					if (this.solutionStateCache.TryGetValue(workflowInstance.MasterWorkflowInstance.Workflow.Space.Id, out state))
					{
						var variableNames = forcePlanExecution ? Enumerable.Empty<string>() : modifiedVariables.Select(v => v.Name);

						var runtimeInternal = runtime.Engine.GetService<IHotOperationRuntimeInternal>();

						if (state != null)
						{
							var solution = state.Solution;

							// Variable names match case-insensitively. A modified "Region" against
							// AllocationVariablesInUse {"region", "owner"} runs the plan, while a
							// modified "Amount" alone does not.
							if (forcePlanExecution || state.AllocationVariablesInUse.Intersect(variableNames, StringComparer.OrdinalIgnoreCase).Any())
							{
								var executionContext = new PlanExecutionContext(workflowInstance, solution.GetDefaultPlan().CreateOptions());
								// The plan runs and the case allocation is updated while the
								// reader lock is held, so Register and Unregister calls wait until
								// this finishes.
								var result = new PlanExecutor(solution).Execute(executionContext);

								runtimeInternal.UpdateCaseAllocation(solution, result);
							}
						}
					}
				}
				catch (Exception exc)
				{
					// Unlike a failure in case creation, a failed plan run or allocation update is
					// traced and swallowed, so the engine's execution continues.
					DiagnosticUtility.TraceUpdateTaskAllocationFailed(exc);
				}
				finally
				{
					this.solutionStateCacheReaderWriterLock.ReleaseReaderLock();
				}
			}
		}

		private bool IsMasterWorkflow(Workflow workflow)
		{
			this.solutionStateCacheReaderWriterLock.AcquireReaderLock(-1);

			try
			{
				return this.solutionStateCache.ContainsKey(workflow.Space.Id);
			}
			finally
			{
				this.solutionStateCacheReaderWriterLock.ReleaseReaderLock();
			}
		}
	}
}
