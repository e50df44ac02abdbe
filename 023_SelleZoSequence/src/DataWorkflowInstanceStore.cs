/*
 * Keeps workflow instances in the database. The store passes instance, activity-instance, lock and
 * log operations straight to the execution data provider, adding the instance id, the current
 * user's id and the engine time where the provider needs them. Variables are read and written
 * through the executor of the workflow's variables data source, filtered to this instance's row.
 * The manager creates a store only after adding the instance through the provider, and it opens
 * stores for instances that already exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence
{
	/// <summary>
	/// The store of a workflow instance kept in the database (the Default persistence mode): the
	/// instance, its activity instances, its action log and its lock go to the execution data
	/// provider of the engine's "persistence" section; its variables go to the workflow's
	/// variables table, one row per instance.
	/// </summary>
	internal sealed class DataWorkflowInstanceStore : WorkflowInstanceStore
	{
		readonly IWorkflowEngine engine;
		readonly IWorkflowExecutionDataProvider provider;
		readonly Workflow workflow;
		readonly WorkflowInstanceMetadata metadata;

		internal DataWorkflowInstanceStore(IWorkflowEngine engine, IWorkflowExecutionDataProvider provider, Workflow workflow, WorkflowInstanceMetadata metadata)
		{
			this.engine = engine;
			this.provider = provider;
			this.workflow = workflow;
			this.metadata = metadata;
		}

		/// <summary>
		/// Both the metadata and the data of the instance use the Default persistence mode.
		/// </summary>
		internal override WorkflowExecutionPersistenceMode MetadataPersistenceMode
		{
			get { return WorkflowExecutionPersistenceMode.Default; }
		}

		internal override WorkflowExecutionPersistenceMode DataPersistenceMode
		{
			get { return WorkflowExecutionPersistenceMode.Default; }
		}

		internal override Workflow Workflow
		{
			get { return this.workflow; }
		}

		internal override WorkflowInstanceMetadata WorkflowInstanceMetadata
		{
			get { return this.metadata; }
		}

		public override IDbTableDataSourceExecutor GetExecutor(DbDataSourceDefinition dataSource)
		{
			// The data source's executor is cast to IDbTableDataSourceExecutor, so an executor of
			// any other type throws InvalidCastException.
			return (IDbTableDataSourceExecutor)dataSource.GetExecutor();
		}

		internal override bool AcquireLock(TimeSpan lockDuration)
		{
			// A single engine-time reading is used for both the expiry and the current time, so a
			// 5-minute lock expires exactly five minutes after that reading.
			DateTime now = this.engine.GetEngineTime();
			bool locked = this.provider.LockWorkflowInstance(this.metadata.Id, now + lockDuration, now);
			if (locked)
			{
				// LockedUntil changes only when the provider reports that the lock was taken, so a
				// failed attempt leaves the previous value in place.
				this.metadata.LockedUntil = now + lockDuration;
			}
			return locked;
		}

		internal override void Save()
		{
			this.provider.UpdateWorkflowInstance(this.metadata);
		}

		internal override void Abort()
		{
			this.provider.AbortWorkflowInstance(this.metadata);
		}

		internal override void Delete()
		{
			this.provider.DeleteWorkflowInstance(this.metadata.Id);
		}

		internal override void Rollback()
		{
			// The rollback is recorded with the id of the checked current user and the engine
			// time.
			this.provider.RollbackWorkflowInstance(this.metadata.Id, this.engine.GetCurrentUserWithCheck().UserId, this.engine.GetEngineTime());
		}

		/// <summary>
		/// The values of the named variables in the instance's row of the variables table; none
		/// when the workflow declares no variables or the row does not exist yet.
		/// </summary>
		internal override IDictionary<string, object> GetVariables(ICollection<string> keys)
		{
			// Keys compare ignoring case, so callers can look up a variable in any casing.
			var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			if (keys == null || keys.Count == 0)
			{
				return values;
			}

			DataTable table = new DataTable();
			// The instance filter selects this instance's row, and only the first row returned is
			// read.
			GetExecutor(this.workflow.Variables.DataSource).LoadDataTable(table, InstanceFilter());
			if (table.Rows.Count > 0)
			{
				DataRow row = table.Rows[0];
				foreach (string key in keys)
				{
					// Keys with no matching column are left out of the result, and DBNull values
					// come back as null.
					if (table.Columns.Contains(key))
					{
						object value = row[key];
						values[key] = value == DBNull.Value ? null : value;
					}
				}
			}

			return values;
		}

		internal override void SaveVariables(IDictionary<WorkflowVariable, object> variables)
		{
			if (variables == null || variables.Count == 0)
			{
				return;
			}

			var data = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			// The instance id column is written as part of the data and is also used as the
			// filter, so the row that is written carries this instance's id.
			data[DbSystemTableDataSourceDefinition.FieldWorkflowInstanceId] = this.metadata.Id;
			foreach (KeyValuePair<WorkflowVariable, object> pair in variables)
			{
				// Names are keyed ignoring case, so two variables whose names differ only in case
				// share one entry, and the later pair wins.
				data[pair.Key.Name] = pair.Value ?? DBNull.Value;
			}

			GetExecutor(this.workflow.Variables.DataSource).ExecuteInsertOrUpdate(data, InstanceFilter());
		}

		IDictionary<string, object> InstanceFilter()
		{
			return new Dictionary<string, object> { { DbSystemTableDataSourceDefinition.FieldWorkflowInstanceId, this.metadata.Id } };
		}

		internal override IEnumerable<ActivityInstanceMetadata> GetActivityInstances()
		{
			return this.provider.GetActivityInstances(this.metadata.Id);
		}

		internal override void AddActivityInstance(ActivityInstanceMetadata metadata)
		{
			this.provider.AddActivityInstance(metadata);
		}

		internal override void CloseActivityInstance(IEnumerable<ActivityInstanceMetadata> instances)
		{
			this.provider.CloseActivityInstance(instances);
		}

		internal override void UpdateActivityInstance(ActivityInstanceMetadata metadata, bool forcePersistence)
		{
			this.provider.UpdateActivityInstance(metadata);
		}

		internal override void UpdateActivityInstanceState(ActivityInstanceMetadata metadata)
		{
			this.provider.UpdateActivityInstanceState(metadata);
		}

		internal override void RollbackActivityInstance(ActivityInstanceMetadata metadata)
		{
			this.provider.RollbackActivityInstance(metadata, this.engine.GetCurrentUserWithCheck().UserId, this.engine.GetEngineTime());
		}

		internal override void DeleteActivityInstance(long activityInstanceId)
		{
			this.provider.DeleteActivityInstance(activityInstanceId);
		}

		internal override void LogAction(string actionKey, int performedById, int performedByOriginalId, DateTime date, params object[] args)
		{
			// Log entries at instance level pass null as the activity instance id.
			this.provider.LogWorkflowInstanceAction(this.metadata.Id, null, actionKey, performedById, performedByOriginalId, date, args);
		}

		internal override void LogAction(long activityInstanceId, string actionKey, int performedById, int performedByOriginalId, DateTime date, params object[] args)
		{
			this.provider.LogWorkflowInstanceAction(this.metadata.Id, activityInstanceId, actionKey, performedById, performedByOriginalId, date, args);
		}

	}

	/// <summary>
	/// Opens and creates the database stores of workflow instances and queries the stored
	/// instances, through the execution data provider.
	/// </summary>
	internal sealed class DataWorkflowInstanceStoreManager : WorkflowInstanceStoreManager
	{
		readonly IWorkflowEngine engine;
		readonly IWorkflowExecutionDataProvider provider;

		internal DataWorkflowInstanceStoreManager(IWorkflowEngine engine, IWorkflowExecutionDataProvider provider)
		{
			this.engine = engine;
			this.provider = provider;
		}

		internal override WorkflowInstanceMetadata GetWorkflowInstance(long workflowInstanceId)
		{
			return this.provider.GetWorkflowInstance(workflowInstanceId);
		}

		internal override void GetActivityInstance(long activityInstanceId, out ActivityInstanceMetadata activityInstanceMetadata, out WorkflowInstanceMetadata workflowMetadata)
		{
			this.provider.GetActivityInstance(activityInstanceId, out activityInstanceMetadata, out workflowMetadata);
		}

		internal override IEnumerable<WorkflowInstanceMetadata> QueryWorkflowInstances(WorkflowInstanceSelectArguments selectArguments, int userId)
		{
			return this.provider.QueryWorkflowInstances(selectArguments, userId);
		}

		internal override void QueryActivityInstances(ActivityInstanceSelectArguments selectArguments,
			out IEnumerable<ActivityInstanceMetadata> activityInstancesMetadata, out IEnumerable<WorkflowInstanceMetadata> workflowInstancesMetadata)
		{
			this.provider.QueryActivityInstances(selectArguments, out activityInstancesMetadata, out workflowInstancesMetadata);
		}

		/// <summary>
		/// The new instance is stored at once, which gives it its id.
		/// </summary>
		internal override WorkflowInstanceStore CreateStore(Workflow workflow, WorkflowInstanceMetadata metadata)
		{
			// The instance is added through the provider before the store is built, so the store
			// always wraps metadata that the provider has already stored.
			this.provider.AddWorkflowInstance(metadata);
			return new DataWorkflowInstanceStore(this.engine, this.provider, workflow, metadata);
		}

		internal override WorkflowInstanceStore OpenStore(Workflow workflow, WorkflowInstanceMetadata metadata)
		{
			// Opening adds nothing to the provider; the metadata must describe an instance that is
			// already stored.
			return new DataWorkflowInstanceStore(this.engine, this.provider, workflow, metadata);
		}
	}
}
