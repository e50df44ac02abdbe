/*
 * Entry point for user operations on one dynamic task instance. Fetch, Return and submit each wrap
 * the activity instance in an operation context and run it with ExecuteOperation. The matching Can
 * methods pass the same kind of context to CanExecuteOperation. Every submit overload ends in the
 * one that builds a SubmitFormOperationContext around a DynamicTaskActivityDataContextManager.
 * CreateDataManager binds such a manager to this executor, so its SubmitChanges calls come back
 * here as operations. The static GetExecutor methods look up the instance by id through
 * IWorkflowExecutionService.
 */
using System;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.HotOperations.Activities.Operations;
using SelleZo.Sequence.HotOperations.Utility;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.HotOperations.Activities
{
	public sealed class DynamicTaskActivityExecutor : ActivityExecutor<DynamicTaskActivity>, IEntityBoundActivityExecutor
	{
		internal DynamicTaskActivityExecutor(ActivityInstance activityInstance)
			: base(activityInstance)
		{
		}

		/// <summary>
		/// Checks whether the task associated with the activity can be fetched.
		/// </summary>
		/// <returns>True if the activity can be fetched, otherwise false.</returns>
		public bool CanFetch()
		{
			// CanFetch builds its context without the logging flag; only Fetch passes one.
			FetchDynamicTaskActivityOperationContext context =
			  new FetchDynamicTaskActivityOperationContext(FetchDynamicTaskActivityOperationHandler.Instance, this.ActivityInstance);

			return CanExecuteOperation(context);
		}

		/// <summary>
		/// Fetches the activity's task.
		/// </summary>
		public void Fetch()
		{
			// Calls the overload explicitly with true, so the fetch is logged as an activity
			// action.
			this.Fetch(true);
		}

		/// <summary>
		/// Fetches the activity's task.
		/// </summary>
		public void Fetch(bool logActivityAction = true)
		{
			FetchDynamicTaskActivityOperationContext context =
			  new FetchDynamicTaskActivityOperationContext(FetchDynamicTaskActivityOperationHandler.Instance, this.ActivityInstance, logActivityAction);

			ExecuteOperation(context);
		}

		/// <summary>
		/// Checks whether the task associated with the activity can be returned.
		/// </summary>
		/// <returns>True if the activity can be returned, otherwise false.</returns>
		public bool CanReturn()
		{
			ReturnDynamicTaskActivityOperationContext context =
			  new ReturnDynamicTaskActivityOperationContext(ReturnDynamicTaskActivityOperationHandler.Instance, this.ActivityInstance);

			return CanExecuteOperation(context);
		}

		/// <summary>
		/// Returns the activity's task.
		/// </summary>
		public void Return()
		{
			// Calls the overload explicitly with true, so the return is logged as an activity
			// action.
			this.Return(true);
		}

		/// <summary>
		/// Returns the activity's task.
		/// </summary>
		public void Return(bool logActivityAction = true)
		{
			ReturnDynamicTaskActivityOperationContext context =
			  new ReturnDynamicTaskActivityOperationContext(ReturnDynamicTaskActivityOperationHandler.Instance, this.ActivityInstance, logActivityAction);

			ExecuteOperation(context);
		}

		public bool CanSubmitChanges()
		{
			SubmitFormOperationContext context =
			  new SubmitFormOperationContext(this.ActivityInstance);

			return CanExecuteOperation(context);
		}

		/// <summary>
		/// The public flag order is (forceCloseActivity, forceRedirect), but the options
		/// constructor takes forceRedirect first; the arguments are swapped to match.
		/// </summary>
		public void SubmitChanges(DataContextManager dataManager, bool forceCloseActivity, bool forceRedirect)
		{
			var submitOptions = new SubmitDynamicTaskOptions(forceRedirect, forceCloseActivity);
			this.SubmitChanges(dataManager, submitOptions);
		}

		internal void SubmitChanges(DataContextManager dataManager, SubmitDynamicTaskOptions submitOptions)
		{
			// The manager must be a DynamicTaskActivityDataContextManager, because the final
			// overload casts it to that type when building the form operation context.
			Guard.ArgumentIsOfType("dataManager", typeof(DynamicTaskActivityDataContextManager), dataManager, true);

			// A null change set is passed; the operation then works from the manager alone.
			SubmitChanges(dataManager, null, submitOptions);
		}

		internal void SubmitChanges(SelleZo.Sequence.Data.DataContextManager dataManager, DataContext[] changes, bool forceCloseActivity, bool forceRedirect)
		{
			Guard.ArgumentIsOfType("dataManager", typeof(DynamicTaskActivityDataContextManager), dataManager, true);

			var submitOptions = new SubmitDynamicTaskOptions(forceRedirect, forceCloseActivity);

			SubmitChanges(dataManager, changes, submitOptions);
		}

		internal void SubmitChanges(DataContextManager dataManager, DataContext[] changes, SubmitDynamicTaskOptions submitOptions)
		{
			SubmitFormOperationContext context =
				new SubmitFormOperationContext(this.ActivityInstance, (DynamicTaskActivityDataContextManager)dataManager, changes, submitOptions.ForceCloseActivity, submitOptions.ForceRedirect);

			ExecuteOperation(context);
		}

		public static DynamicTaskActivityExecutor GetExecutor(long activityInstanceId)
		{
			return GetExecutor(activityInstanceId, WorkflowRuntime.Engine);
		}

		/// <summary>
		/// Hides the base GetExecutor and always wraps the instance found by id in a new executor.
		/// The parameterless-provider overload uses WorkflowRuntime.Engine as the provider.
		/// </summary>
		public static new DynamicTaskActivityExecutor GetExecutor(long activityInstanceId, IServiceProvider provider)
		{
			Guard.ArgumentNotNull("engine", provider);

			return new DynamicTaskActivityExecutor((provider.GetService(typeof(IWorkflowExecutionService)) as IWorkflowExecutionService)
				.GetActivityInstance(activityInstanceId));
		}

		public DataContextManager CreateDataManager()
		{
			// The activity is read through IFormDefinition so the data model comes back as an
			// EntityDataModel. The manager keeps this executor, so its submits come back as
			// operations.
			return new DynamicTaskActivityDataContextManager(((IFormDefinition)ActivityInstance.Activity).DataModel, this);
		}

		public DataContext CreateDataContext()
		{
			return CreateDataManager().GetDataContext();
		}

		/// <summary>
		/// The argument is read as a comma-separated string, and a first field of "1" turns on both
		/// redirect and close. For example, "1,x" gives both flags true, while "0,x", an empty
		/// string, null or a non-string gives both false.
		/// </summary>
		void IEntityBoundActivityExecutor.SubmitChanges(DataContextManager dataManager, object submitArgument)
		{
			var forceRedirect = false;
			var url = submitArgument as string;
			if (!String.IsNullOrEmpty(url))
			{
				var opt = url.Split(',');
				if (opt[0] == "1")
				{
					forceRedirect = true;
				}
			}
			var submitOptions = new SubmitDynamicTaskOptions(forceRedirect, forceRedirect);
			this.SubmitChanges(dataManager, submitOptions);
		}

		/// <summary>
		/// Immutable pair of submit flags; the constructor takes forceRedirect before
		/// forceCloseActivity.
		/// </summary>
		internal class SubmitDynamicTaskOptions
		{
			private bool forceRedirect;
			private bool forceCloseActivity;

			public SubmitDynamicTaskOptions(bool forceRedirect, bool forceCloseActivity)
			{
				this.forceRedirect = forceRedirect;
				this.forceCloseActivity = forceCloseActivity;
			}

			public bool ForceRedirect { get { return forceRedirect; } }
			public bool ForceCloseActivity { get { return forceCloseActivity; } }
		}
	}
}
