/*
 * Resumes the parent activity of a subworkflow once the child workflow finishes. On start the
 * service looks up the execution service, builds a retry policy and subscribes to completion
 * events, and stopping unsubscribes. A completed instance that records both a source activity
 * instance id and a source workflow instance id is treated as a child. Its parent's subworkflow
 * activity instance is then executed again with the child as input, retrying when the instance is
 * locked.
 */
using System;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Activities
{
	public class SubWorkflowActivityListenerService : WorkflowEngineService
	{
		private IWorkflowExecutionService executionService;
		private Retry activityExecutionRetry;
		public SubWorkflowActivityListenerService()
		{
		}

		protected override void OnStarted()
		{
			this.executionService = Engine.GetService<IWorkflowExecutionService>();

			// The retry uses a count of 3 with a fixed one-second pause. Only
			// WorkflowInstanceLockException is treated as retryable.
			this.activityExecutionRetry = Retry.Create(
				new Retry.FixedRetryBackoffPolicy(3, TimeSpan.FromSeconds(1)),
				new Retry.RetryErrorDetectionPolicy(error => (error is WorkflowInstanceLockException))
				);

			RegisterEvents();

			base.OnStarted();
		}

		protected override void OnStopped()
		{
			UnregisterEvents();
			base.OnStopped();
		}

		private void RegisterEvents()
		{
			// If the engine supplies no execution service, nothing is subscribed and the service
			// never reacts.
			if (this.executionService != null)
			{
				this.executionService.WorkflowInstanceCompleted += this.OnWorkflowCompleted;
			}
		}

		private void UnregisterEvents()
		{
			if (this.executionService != null)
			{
				this.executionService.WorkflowInstanceCompleted -= this.OnWorkflowCompleted;
			}
		}

		private void OnWorkflowCompleted(object sender, WorkflowInstanceEventArgs e)
		{
			WorkflowInstance workflowInstance = e.WorkflowInstance;
			if (workflowInstance.SourceActivityInstanceId.HasValue && workflowInstance.SourceWorkflowInstanceId.HasValue)
			{
				OnSubworkflowCompleted(workflowInstance);
			}
		}

		private void OnSubworkflowCompleted(WorkflowInstance subworkflowInstance)
		{
			ActivityInstance sourceActivityInstance = subworkflowInstance.SourceActivityInstance;

			if (sourceActivityInstance != null)
			{
				WorkflowInstance workflowInstance = sourceActivityInstance.WorkflowInstance;
				// A parent that is completed, aborted or deleted is not resumed, and one-way
				// subworkflows never wait for the child.
				if (
				   workflowInstance.Status != WorkflowInstanceStatus.Completed
				&& workflowInstance.Status != WorkflowInstanceStatus.Aborted
				&& workflowInstance.Status != WorkflowInstanceStatus.Deleted
				)
				{

					// The cast assumes the source activity is a SubWorkflowActivity.
					if (!((SubWorkflowActivity)sourceActivityInstance.Activity).IsOneWay)
					{
						this.activityExecutionRetry.Execute<object>(() =>
						{
							// The finished child instance goes into the parent activity's
							// execution context as its input.
							ActivityExecutionContext.Create(sourceActivityInstance, subworkflowInstance).Execute(true);
							return null;
						});

					}
				}
			}
		}
	}
}
