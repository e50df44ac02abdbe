/*
 * Runs a form submission behind one policy, an ActivityAuthorizationPolicy built for
 * ActivityPermissionAccess.Resubmit. It pushes data changes through the form's data context
 * manager and can complete the activity. It always marks the activity instance modified, even when
 * something fails.
 */
using System.Collections.ObjectModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Forms.Activities.Operations
{
	internal sealed class SubmitFormOperationHandler : ActivityOperationHandler<SubmitFormOperationContext>
	{
		internal SubmitFormOperationHandler()
		{
			System.Collections.Generic.List<IOperationPolicy> policies = new System.Collections.Generic.List<IOperationPolicy>();
			policies.Add(new ActivityAuthorizationPolicy(ActivityPermissionAccess.Resubmit));
			this.policies = policies.AsReadOnly();
		}

		ReadOnlyCollection<IOperationPolicy> policies;
		public override ReadOnlyCollection<IOperationPolicy> Policies
		{
			get { return this.policies; }
		}

		protected override void ExecuteActivity(SubmitFormOperationContext operationContext)
		{
			ActivityInstance activityInstance = operationContext.ActivityInstance;
			try
			{
				FormActivityDataContextManager dataContextManager = (FormActivityDataContextManager)operationContext.DataContextManager;
				if (dataContextManager != null)
				{
					DataContext[] changes = operationContext.Changes;

					// A null array calls the parameterless SubmitChangesInternal; any non-null
					// array, even an empty one, goes to the overload that takes it.
					if (changes == null)
						dataContextManager.SubmitChangesInternal();
					else
						dataContextManager.SubmitChangesInternal(changes);
				}

				// Completion happens only from Pending, so a forced close of an activity that is
				// already finished or stopped leaves its status alone.
				if (operationContext.ForceCloseActivity && (activityInstance.Status == ActivityInstanceStatus.Pending))
				{
					activityInstance.SetStatus(ActivityInstanceStatus.Completed);
				}
			}
			finally
			{
				// Runs even when submission throws, so a partly applied change still marks the
				// instance modified before the exception leaves.
				activityInstance.SetModified();
			}
		}
	}
}
