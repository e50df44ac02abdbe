/*
 * Exposes the engine's public operations on workflow instances and hands each one to
 * WorkflowInstance or ActivityInstance. Those classes do the work and call back into this service
 * through its internal interface. The many overloads funnel into a few core methods: every start
 * ends in StartWorkflow(Workflow, WorkflowStartParameters), and every call that takes an id first
 * opens the stored instance. The one piece of shared state is the store manager, which is created
 * under a lock on first use and dropped when the service stops. Events are raised synchronously on
 * whichever thread reports the state change.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// The engine's workflow execution service. It starts instances of the definitions the
	/// definition service holds and hands each to <see cref="WorkflowInstance"/>, which runs its
	/// activities until they idle or complete; it resumes, redirects, aborts, deletes and rolls
	/// back stored instances the same way. The instances and their activity instances are kept
	/// in the database through the execution data provider of the engine's "persistence" section
	/// (read when first needed, so the service starts without a database). The instances report
	/// back through <see cref="IWorkflowExecutionInternalService"/>, which raises this service's
	/// events.
	/// </summary>
	public sealed class WorkflowExecutionService : WorkflowEngineService, IWorkflowExecutionService, IWorkflowExecutionInternalService
	{
		/// <summary>
		/// Guards only storeManager. Both the lazy getter and OnStopped take it, so a stop cannot
		/// interleave with a half-finished creation.
		/// </summary>
		readonly object syncRoot = new object();
		/// <summary>
		/// Null until the first store access, and null again after a stop.
		/// </summary>
		WorkflowInstanceStoreManager storeManager;

		public event EventHandler<WorkflowInstanceEventArgs> WorkflowInstanceExecuting;
		public event EventHandler<WorkflowInstanceEventArgs> WorkflowInstanceIdled;
		public event EventHandler<WorkflowInstanceEventArgs> WorkflowInstanceCompleting;
		public event EventHandler<WorkflowInstanceEventArgs> WorkflowInstanceCompleted;
		public event EventHandler<WorkflowInstanceEventArgs> WorkflowInstanceAborted;

		protected internal override void OnStopped()
		{
			lock (this.syncRoot)
			{
				// After this, the next store access builds a new manager from the data provider
				// registered at that time, instead of reusing one tied to the stopped run.
				this.storeManager = null;
			}

			base.OnStopped();
		}

		WorkflowInstanceStoreManager StoreManager
		{
			get
			{
				lock (this.syncRoot)
				{
					// The check and the creation both sit inside the lock, so concurrent first
					// callers share one manager rather than each building their own.
					if (this.storeManager == null)
					{
						this.storeManager = new DataWorkflowInstanceStoreManager(Engine, Engine.GetDataProviderWithCheck<IWorkflowExecutionDataProvider>());
					}
					return this.storeManager;
				}
			}
		}

		/// <summary>
		/// Which links a redirect follows: the "workflowExecution" section's redirectMode.
		/// </summary>
		public WorkflowRedirectMode RedirectMode
		{
			// Read from configuration on every access; this service keeps no copy.
			get { return ConfigUtil.GetWorkflowExecution().RedirectMode; }
		}

		#region Starting

		public WorkflowInstance StartWorkflow(Guid workflowId)
		{
			// A null dictionary here becomes a parameters object whose NamedVariableValues is
			// null.
			return StartWorkflow(workflowId, null);
		}

		public WorkflowInstance StartWorkflow(Guid workflowId, Dictionary<string, object> namedVariableValues)
		{
			// An unknown id throws before any instance is created.
			return StartWorkflow(GetWorkflow(workflowId), namedVariableValues);
		}

		public WorkflowInstance StartWorkflow(Workflow workflow)
		{
			// The cast picks the dictionary overload, since a bare null would fit both it and the
			// WorkflowStartParameters overload.
			return StartWorkflow(workflow, (Dictionary<string, object>)null);
		}

		public WorkflowInstance StartWorkflow(Workflow workflow, Dictionary<string, object> namedVariableValues)
		{
			return StartWorkflow(workflow, new WorkflowStartParameters { NamedVariableValues = namedVariableValues });
		}

		public WorkflowInstance StartWorkflow(Workflow workflow, WorkflowStartParameters startParameters)
		{
			// Only the workflow is checked here. Null start parameters are replaced with defaults,
			// so WorkflowInstance.Start never receives null.
			Guard.ArgumentNotNull("workflow", workflow);

			return WorkflowInstance.Start(workflow, startParameters ?? new WorkflowStartParameters(), Engine);
		}

		public WorkflowInstance StartSubWorkflow(Guid workflowId, ActivityInstance activityInstance)
		{
			return StartSubWorkflow(workflowId, activityInstance, null);
		}

		public WorkflowInstance StartSubWorkflow(Guid workflowId, ActivityInstance activityInstance, Dictionary<string, object> namedVariableValues)
		{
			return StartSubWorkflow(GetWorkflow(workflowId), activityInstance, namedVariableValues);
		}

		public WorkflowInstance StartSubWorkflow(Workflow workflow, ActivityInstance activityInstance)
		{
			return StartSubWorkflow(workflow, activityInstance, (Dictionary<string, object>)null);
		}

		public WorkflowInstance StartSubWorkflow(Workflow workflow, ActivityInstance activityInstance, Dictionary<string, object> namedVariableValues)
		{
			return StartSubWorkflow(workflow, activityInstance, new WorkflowStartParameters { NamedVariableValues = namedVariableValues });
		}

		/// <summary>
		/// The new instance is sourced from the activity instance that starts it.
		/// </summary>
		public WorkflowInstance StartSubWorkflow(Workflow workflow, ActivityInstance activityInstance, WorkflowStartParameters startParameters)
		{
			// The workflow itself is checked later, in StartWorkflow(Workflow,
			// WorkflowStartParameters).
			Guard.ArgumentNotNull("activityInstance", activityInstance);

			WorkflowStartParameters parameters = startParameters ?? new WorkflowStartParameters();
			// This writes into the caller's parameters object when one is given. Reusing that
			// object for another start carries this activity instance along.
			parameters.SourceActivityInstance = activityInstance;
			return StartWorkflow(workflow, parameters);
		}

		/// <summary>
		/// A new instance of the source instance's workflow, recorded as derived from it.
		/// </summary>
		public WorkflowInstance StartWorkflow(WorkflowInstance sourceWorkflowInstance, Dictionary<string, object> namedVariableValues)
		{
			Guard.ArgumentNotNull("sourceWorkflowInstance", sourceWorkflowInstance);

			// The workflow is taken from the source instance, so the new instance runs the same
			// definition.
			return StartWorkflow(sourceWorkflowInstance.Workflow, new WorkflowStartParameters
			{
				SourceWorkflowInstance = sourceWorkflowInstance,
				NamedVariableValues = namedVariableValues
			});
		}

		public WorkflowInstance StartWorkflow(long sourceWorkflowInstanceId)
		{
			return StartWorkflow(sourceWorkflowInstanceId, null);
		}

		public WorkflowInstance StartWorkflow(long sourceWorkflowInstanceId, Dictionary<string, object> namedVariableValues)
		{
			// Opens the source instance by id through GetWorkflowInstance and then starts from it,
			// so an invalid id fails when the instance is opened.
			return StartWorkflow(GetWorkflowInstance(sourceWorkflowInstanceId), namedVariableValues);
		}

		public WorkflowInstance StartWorkflow(WorkflowInstance sourceWorkflowInstance)
		{
			return StartWorkflow(sourceWorkflowInstance, null);
		}

		/// <summary>
		/// The workflow the definition service holds under the id; a start for any other id is
		/// refused.
		/// </summary>
		Workflow GetWorkflow(Guid workflowId)
		{
			Workflow workflow;
			// TryGetWorkflow returning false is the only refusal path. A found workflow is
			// returned exactly as the definition service holds it.
			if (!Engine.GetServiceWithCheck<IWorkflowDefinitionService>().TryGetWorkflow(workflowId, out workflow))
			{
				throw ThrowUtil.WorkflowDoesNotExist(workflowId);
			}
			return workflow;
		}

		#endregion

		#region Processing

		public WorkflowInstance GetWorkflowInstance(long workflowInstanceId)
		{
			// Opens a stored instance by id. Each call yields whatever object
			// WorkflowInstance.Open returns; this service keeps no cache of instances.
			return WorkflowInstance.Open(workflowInstanceId, Engine);
		}

		public WorkflowInstance GetSubWorkflowInstance(ActivityInstance activityInstance, long subworkflowInstanceId)
		{
			// Opens the sub-workflow instance through the activity instance that owns it, not
			// through the engine as in the id-only overload.
			return WorkflowInstance.Open(activityInstance, subworkflowInstanceId);
		}

		public void RedirectWorkflowInstance(long workflowInstanceId)
		{
			RedirectWorkflowInstance(GetWorkflowInstance(workflowInstanceId));
		}

		public void RedirectWorkflowInstance(WorkflowInstance workflowInstance)
		{
			Guard.ArgumentNotNull("workflowInstance", workflowInstance);

			// All redirect logic lives in the instance; this method only checks for null and
			// forwards.
			workflowInstance.RedirectInternal();
		}

		/// <summary>
		/// Runs the activity instance of the context (a resume, when it waits for input) and,
		/// when asked, redirects the workflow instance on from there.
		/// </summary>
		public void ExecuteActivity(ActivityExecutionContext ctx, bool doRedirect)
		{
			Guard.ArgumentNotNull("ctx", ctx);

			// The workflow instance is taken from the context, so the context must already belong
			// to an opened instance.
			ctx.WorkflowInstance.ExecuteActivityInternal(ctx, doRedirect);
		}

		public WorkflowInstanceDeleteResult DeleteWorkflowInstance(long workflowInstanceId)
		{
			return DeleteWorkflowInstance(GetWorkflowInstance(workflowInstanceId));
		}

		public WorkflowInstanceDeleteResult DeleteWorkflowInstance(WorkflowInstance workflowInstance)
		{
			Guard.ArgumentNotNull("workflowInstance", workflowInstance);

			// The result comes from the instance. This service does not clear any state of its own
			// on delete.
			return workflowInstance.DeleteInternal();
		}

		public WorkflowInstanceAbortResult AbortWorkflowInstance(long workflowInstanceId)
		{
			return AbortWorkflowInstance(GetWorkflowInstance(workflowInstanceId));
		}

		public WorkflowInstanceAbortResult AbortWorkflowInstance(WorkflowInstance workflowInstance)
		{
			Guard.ArgumentNotNull("workflowInstance", workflowInstance);

			// As with delete, the abort result is whatever the instance reports. The Aborted event
			// reaches subscribers through the internal callback, not from here.
			return workflowInstance.AbortInternal();
		}

		public WorkflowInstanceRollbackResult RollbackWorkflowInstance(WorkflowInstance workflowInstance)
		{
			return RollbackWorkflowInstance(workflowInstance, new WorkflowInstanceRollbackParameters());
		}

		public WorkflowInstanceRollbackResult RollbackWorkflowInstance(WorkflowInstance workflowInstance, WorkflowInstanceRollbackParameters parameters)
		{
			Guard.ArgumentNotNull("workflowInstance", workflowInstance);

			// Null parameters become defaults, matching how starts treat null.
			return workflowInstance.RollbackInternal(parameters ?? new WorkflowInstanceRollbackParameters());
		}

		public WorkflowInstanceRollbackResult RollbackToActivityInstance(long activityInstanceId)
		{
			// Only the activity instance id is set; every other rollback option keeps its default.
			return RollbackToActivityInstance(new WorkflowInstanceRollbackParameters { ActivityInstanceId = activityInstanceId });
		}

		/// <summary>
		/// Rolls back the workflow instance that holds the parameters' activity instance.
		/// </summary>
		public WorkflowInstanceRollbackResult RollbackToActivityInstance(WorkflowInstanceRollbackParameters parameters)
		{
			Guard.ArgumentNotNull("parameters", parameters);

			// Uses the static entry point because no workflow instance has been opened yet; only
			// the parameters identify the target.
			return WorkflowInstance.RollbackToActivityInstance(parameters, Engine);
		}

		public WorkflowInstanceRollbackResult RollbackToActivityInstance(WorkflowInstance workflowInstance, long activityInstanceId)
		{
			Guard.ArgumentNotNull("workflowInstance", workflowInstance);

			// Unlike the static overload, the caller supplies the workflow instance, and only the
			// activity instance id is passed on.
			return workflowInstance.RollbackToActivityInstanceInternal(activityInstanceId);
		}

		public WorkflowInstanceRollbackResult RollbackToActivityInstance(WorkflowInstance workflowInstance, WorkflowInstanceRollbackParameters parameters)
		{
			Guard.ArgumentNotNull("workflowInstance", workflowInstance);
			// Both arguments are required here, whereas RollbackWorkflowInstance accepts null
			// parameters.
			Guard.ArgumentNotNull("parameters", parameters);

			return workflowInstance.RollbackToActivityInstanceInternal(parameters);
		}

		public ActivityInstance GetActivityInstance(long activityInstanceId)
		{
			return ActivityInstance.Open(activityInstanceId, Engine);
		}

		public IEnumerable<WorkflowInstance> SelectWorkflowInstance(WorkflowInstanceSelectArguments selectArguments)
		{
			// The select arguments go through unchecked, so any null handling is up to
			// WorkflowInstance.SelectInternal.
			return WorkflowInstance.SelectInternal(selectArguments, Engine);
		}

		public IEnumerable<ActivityInstance> SelectActivityInstance(ActivityInstanceSelectArguments selectArguments)
		{
			return ActivityInstance.Select(selectArguments, Engine);
		}

		#endregion

		#region IWorkflowExecutionInternalService

		/// <summary>
		/// The internal members below are explicit interface implementations, so they stay hidden
		/// from public callers of the class. Each one goes through StoreManager, and the first of
		/// them creates the manager.
		/// </summary>
		WorkflowInstanceMetadata IWorkflowExecutionInternalService.GetWorkflowInstance(long workflowInstanceId)
		{
			return StoreManager.GetWorkflowInstance(workflowInstanceId);
		}

		void IWorkflowExecutionInternalService.GetActivityInstance(long activityInstanceId, out ActivityInstanceMetadata activityInstance, out WorkflowInstanceMetadata workflowInstance)
		{
			// The store fills both out values from one activity instance id, returning the
			// activity and its owning workflow instance together.
			StoreManager.GetActivityInstance(activityInstanceId, out activityInstance, out workflowInstance);
		}

		IEnumerable<WorkflowInstanceMetadata> IWorkflowExecutionInternalService.QueryWorkflowInstances(WorkflowInstanceSelectArguments selectArguments, int userId)
		{
			// userId is passed to the store manager unchanged; this service does no filtering of
			// its own.
			return StoreManager.QueryWorkflowInstances(selectArguments, userId);
		}

		void IWorkflowExecutionInternalService.QueryActivityInstances(ActivityInstanceSelectArguments selectArguments, out IEnumerable<ActivityInstanceMetadata> activityInstances, out IEnumerable<WorkflowInstanceMetadata> workflowInstances)
		{
			// The activity instances and the workflow instances they belong to come back together
			// from one query.
			StoreManager.QueryActivityInstances(selectArguments, out activityInstances, out workflowInstances);
		}

		WorkflowInstanceStore IWorkflowExecutionInternalService.CreateStore(Workflow workflow, WorkflowInstanceMetadata workflowInstance)
		{
			// Creates a store for a new instance, whereas OpenStore below opens one for an
			// existing instance.
			return StoreManager.CreateStore(workflow, workflowInstance);
		}

		WorkflowInstanceStore IWorkflowExecutionInternalService.OpenStore(Workflow workflow, WorkflowInstanceMetadata workflowInstance)
		{
			return StoreManager.OpenStore(workflow, workflowInstance);
		}

		void IWorkflowExecutionInternalService.OnWorkflowInstanceExecuting(WorkflowInstance workflowInstance)
		{
			// Each callback raises the matching public event through Raise, with this service as
			// the sender.
			Raise(WorkflowInstanceExecuting, workflowInstance);
		}

		void IWorkflowExecutionInternalService.OnWorkflowInstanceIdled(WorkflowInstance workflowInstance)
		{
			Raise(WorkflowInstanceIdled, workflowInstance);
		}

		void IWorkflowExecutionInternalService.OnWorkflowInstanceCompleting(WorkflowInstance workflowInstance)
		{
			Raise(WorkflowInstanceCompleting, workflowInstance);
		}

		void IWorkflowExecutionInternalService.OnWorkflowInstanceCompleted(WorkflowInstance workflowInstance)
		{
			Raise(WorkflowInstanceCompleted, workflowInstance);
		}

		void IWorkflowExecutionInternalService.OnWorkflowInstanceAborted(WorkflowInstance workflowInstance)
		{
			Raise(WorkflowInstanceAborted, workflowInstance);
		}

		/// <summary>
		/// The event's delegate is read once, when it is passed in as an argument. A handler that
		/// unsubscribes between the null check and the call therefore cannot make this throw, and a
		/// handler subscribed after that read misses this one raise.
		/// </summary>
		void Raise(EventHandler<WorkflowInstanceEventArgs> handler, WorkflowInstance workflowInstance)
		{
			if (handler != null)
			{
				handler(this, new WorkflowInstanceEventArgs(workflowInstance));
			}
		}

		#endregion
	}
}
