/*
 * Stores and loads workflow instances, activity instances and their action log in SQL Server,
 * through stored procedures reached via the inherited Provider. Each override binds typed
 * parameters and runs one command. Results come back in one of two ways: rows are mapped by the
 * two private reader helpers, or a generated key is copied from an output parameter into the
 * caller's object. Activity key values are written as a pair of strings by
 * ConstructActivityInstanceKeyValue and read back from the XML one by
 * TryParseActivityInstanceKeyValue, so those two must stay symmetric. Batch updates stream rows
 * through two nested table-valued parameter types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using SelleZo.Sequence.Data.Utility;
using SelleZo.Sequence.Definitions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Threading;
using ArgumentNullException = System.ArgumentNullException;
using System.Text;

namespace SelleZo.Sequence.Data.Sql
{
	/// <summary>
	/// Holds no instance fields; every operation reads or writes the database through the inherited
	/// Provider, so one instance can serve any number of calls.
	/// </summary>
	sealed class SqlWorkflowExecutionDataProvider : WorkflowExecutionDataProvider
	{
		internal SqlWorkflowExecutionDataProvider()
		{ }

		/// <summary>
		/// Every get returns the same static policy instance, so all callers share one
		/// error-detection object.
		/// </summary>
		protected override IRetryErrorDetectionPolicy ErrorDetection
		{
			get { return SqlDbRetryErrorPolicy.Instance; }
		}

        /// <summary>
        /// Only the first row of the result is mapped and any further rows are ignored. When the
        /// procedure yields no row, the reader is disposed and null is returned instead of an empty
        /// object.
        /// </summary>
        protected override WorkflowInstanceMetadata QueryWorkflowInstance(long workflowInstanceId)
        {
            using (var reader = Provider.ExecuteReader(
                       CommandType.StoredProcedure, "spRT_GetWorkflowInstance",
                       Provider.CreateInParameter("@instanceId", DbType.Int64, workflowInstanceId)
                       ))
            {
                if (reader.Read())
                {
                    return CreateWorkflowInstanceFromReader(reader);
                }
            }

            return null;
        }

	    /// <summary>
	    /// Paging and sorting values are passed through unchanged from selectArguments. An empty
	    /// result gives an empty list, never null, because the list is created as soon as the
	    /// reader opens.
	    /// </summary>
	    protected override IEnumerable<WorkflowInstanceMetadata> QueryWorkflowInstances(WorkflowInstanceSelectArguments selectArguments, int userId)
        {
            List<WorkflowInstanceMetadata> workflowInstances = null;

            using (var command = Provider.Factory.CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "spRT_SelectWorkflowInstance";

                command.AddInParameter("@workflowId", DbType.Guid, selectArguments.WorkflowId);
                command.AddInParameter("@userId", DbType.Int32, userId);
                command.AddInParameter("@maximumRows", DbType.Int32, selectArguments.MaximumRows);
                command.AddInParameter("@sortExpression", DbType.String, selectArguments.SortExpression);
                command.AddInParameter("@startRowIndex", DbType.Int32, selectArguments.StartRowIndex);
                command.AddInParameter("@startRowId", DbType.Int32, selectArguments.StartRowId);
                // add the status filter as string (9, 4, 5)
                // because as object is converted to null
                // the sql proc can then properly interpret as null value.
                if (selectArguments.StatusFilter.Count > 0)
                {
                    // Each status is cast to its byte value and formatted with the invariant
                    // culture, so two statuses whose values are 1 and 3 become "1,3" on any thread
                    // culture. With an empty filter the parameter is not added at all.
                    string sFilter = string.Join(",", selectArguments.StatusFilter
                        .ConvertAll(status => ((byte)status).ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray());
                    command.AddInParameter("@statusFilter", DbType.String, sFilter);
                }

                // Rows are mapped in the order the procedure returns them, so the procedure's sort
                // decides the list order.
                using (var reader = Provider.ExecuteReader(command))
                {
                    workflowInstances = new List<WorkflowInstanceMetadata>();
                    while (reader.Read())
                    {
                        workflowInstances.Add(CreateWorkflowInstanceFromReader(reader));
                    }
                }
            }

            return workflowInstances;
        }

		/// <summary>
		/// Inserts a new row and writes the generated key back into the same object, so the
		/// caller's instance is changed in place. Update-time fields, the display field and the
		/// stage are not part of the insert.
		/// </summary>
		protected override void AddWorkflowInstance(WorkflowInstanceMetadata workflowInstance)
		{
			using (var command = Provider.CreateStoredProcCommand("spRT_AddWorkflowInstance"))
			{
				command.AddInParameter("@workflowId", DbType.Guid, workflowInstance.WorkflowId);
				command.AddInParameter("@workflowOldId", DbType.Int32, workflowInstance.WorkflowOldId);
				command.AddInParameter("@createdAt", DbType.DateTime, workflowInstance.CreatedAt);
				command.AddInParameter("@createdById", DbType.Int32, workflowInstance.CreatedById);
				command.AddInParameter("@createdByOriginalId", DbType.Int32, workflowInstance.CreatedByOriginalId);
                command.AddInParameter("@status", DbType.Byte, workflowInstance.Status);
				command.AddInParameter("@sourceActivityInstanceId", DbType.Int64, workflowInstance.SourceActivityInstanceId);
				command.AddInParameter("@sourceWorkflowInstanceId", DbType.Int64, workflowInstance.SourceWorkflowInstanceId);
				command.AddInParameter("@masterWorkflowInstanceId", DbType.Int64, workflowInstance.MasterWorkflowInstanceId);
				// The procedure fills this output parameter with the new row's key; it carries no
				// input value.
				command.AddOutParameter("@instanceId", DbType.Int64);

				Provider.ExecuteNonQuery(command);

				// Output parameter values are only populated once the command has run, so this
				// read must follow ExecuteNonQuery.
				workflowInstance.Id = command.Parameters["@instanceId"].GetValue<long>();
			}
		}

		/// <summary>
		/// Id selects the row. The creation fields are not sent, so a change to CreatedAt or
		/// CreatedById on the object is never saved by this call.
		/// </summary>
		protected override void UpdateWorkflowInstance(WorkflowInstanceMetadata workflowInstance)
		{
			Provider.ExecuteNonQuery(
				CommandType.StoredProcedure, "spRT_UpdateWorkflowInstance",
				Provider.CreateInParameter("@instanceId", DbType.Int64, workflowInstance.Id),
				Provider.CreateInParameter("@updatedAt", DbType.DateTime, workflowInstance.UpdatedAt),
				Provider.CreateInParameter("@updatedById", DbType.Int32, workflowInstance.UpdatedById),
                Provider.CreateInParameter("@updatedByOriginalId", DbType.Int32, workflowInstance.UpdatedByOriginalId),
                Provider.CreateInParameter("@redirectedAt", DbType.DateTime, workflowInstance.RedirectedAt),
                Provider.CreateInParameter("@completedAt", DbType.DateTime, workflowInstance.CompletedAt),
				Provider.CreateInParameter("@status", DbType.Byte, workflowInstance.Status),
				Provider.CreateInParameter("@displayField", DbType.String, workflowInstance.DisplayField),
                Provider.CreateInParameter("@nextRedirectAt", DbType.DateTime, workflowInstance.NextRedirect),
                Provider.CreateInParameter("@stage", DbType.String, workflowInstance.Stage),
                Provider.CreateInParameter("@ownedById", DbType.String, workflowInstance.OwnedById));
		}

		protected override void DeleteWorkflowInstance(long workflowInstanceId)
		{
			Provider.ExecuteNonQuery(
				CommandType.StoredProcedure, "spRT_DeleteWorkflowInstance",
				Provider.CreateInParameter("@instanceId", DbType.Int64, workflowInstanceId));
		}

		/// <summary>
		/// Sends only the audit fields and the status; CompletedAt, DisplayField and the other
		/// mutable fields on the object are left untouched in the database.
		/// </summary>
		protected override void AbortWorkflowInstance(WorkflowInstanceMetadata workflowInstance)
		{
			Provider.ExecuteNonQuery(
				CommandType.StoredProcedure, "spRT_AbortWorkflowInstance",
				Provider.CreateInParameter("@instanceId", DbType.Int64, workflowInstance.Id),
				Provider.CreateInParameter("@updatedAt", DbType.DateTime, workflowInstance.UpdatedAt),
				Provider.CreateInParameter("@updatedById", DbType.Int32, workflowInstance.UpdatedById),
                Provider.CreateInParameter("@updatedByOriginalId", DbType.Int32, workflowInstance.UpdatedByOriginalId),
                Provider.CreateInParameter("@status", DbType.Byte, workflowInstance.Status));
		}

		/// <summary>
		/// Works purely by id, user and time. No metadata object is touched, so instances already
		/// loaded in memory keep their old values until they are read again.
		/// </summary>
		protected override void RollbackWorkflowInstance(long workflowInstanceId, int userId, DateTime time)
		{
			Provider.ExecuteNonQuery(
				CommandType.StoredProcedure, "spRT_RollbackWorkflowInstance",
				Provider.CreateInParameter("@workflowInstanceId", DbType.Int64, workflowInstanceId),
                Provider.CreateInParameter("@userId", DbType.Int32, userId),
                Provider.CreateInParameter("@rollBackDate", DbType.DateTime, time));
		}

		/// <summary>
		/// The procedure returns two result sets: the activity row first, then its owning workflow
		/// instance row. Both outputs start as null, and the workflow is looked for only when an
		/// activity row was found.
		/// </summary>
		protected override void QueryActivityInstance(long activityInstanceId, out ActivityInstanceMetadata activityInstance, out WorkflowInstanceMetadata workflowInstance)
		{
			activityInstance = null;
			workflowInstance = null;

			using (var reader = Provider.ExecuteReader(
				CommandType.StoredProcedure, "spRT_GetActivityInstance",
				Provider.CreateInParameter("@instanceId", DbType.Int64, activityInstanceId)))
			{
				if (reader.Read())
				{
					activityInstance = CreateActivityInstanceFromReader(reader);

					// Moves to the second result set. The next Read leaves workflowInstance null
					// when that set has no row.
					reader.NextResult();

					if (reader.Read())
					{
						workflowInstance = CreateWorkflowInstanceFromReader(reader);
					}
				}
			}
		}

		/// <summary>
		/// Returns every activity instance of one workflow instance in the procedure's row order,
		/// or an empty list when there are none.
		/// </summary>
		protected override IEnumerable<ActivityInstanceMetadata> GetActivityInstances(long workflowInstanceId)
		{
			List<ActivityInstanceMetadata> activityInstances = null;

			using (var reader = Provider.ExecuteReader(
				CommandType.StoredProcedure, "spRT_GetActivityInstances",
				Provider.CreateInParameter("@workflowInstanceId", DbType.Int64, workflowInstanceId)))
			{
				activityInstances = new List<ActivityInstanceMetadata>();

				while (reader.Read())
				{
					activityInstances.Add(CreateActivityInstanceFromReader(reader));
				}
			}

			return activityInstances;
		}

		/// <summary>
		/// Reads activities from the first result set and, when present, workflow instances from a
		/// second one. If the procedure returns only one set, workflowInstances stays null rather
		/// than empty, so callers must check it. Unlike the workflow query, no sort expression is
		/// passed.
		/// </summary>
		protected override void QueryActivityInstances(ActivityInstanceSelectArguments selectArguments,
			out IEnumerable<ActivityInstanceMetadata> activityInstances,
			out IEnumerable<WorkflowInstanceMetadata> workflowInstances)
		{
			activityInstances = null;
			workflowInstances = null;

			using (var command = Provider.CreateStoredProcCommand("spRT_SelectActivityInstance"))
			{
				command.AddInParameter("@activityId", DbType.Guid, selectArguments.ActivityId);
                command.AddInParameter("@maximumRows", DbType.Int32, selectArguments.MaximumRows);
                command.AddInParameter("@startRowIndex", DbType.Int32, selectArguments.StartRowIndex);
				command.AddInParameter("@executableOnly", DbType.Boolean, selectArguments.ExecutableOnly);
                if (selectArguments.StatusFilter.Count > 0)
                {
                    string sFilter = string.Join(",", selectArguments.StatusFilter
                        .ConvertAll(status => ((byte)status).ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray());
                    // The parameter helper is given an explicit size argument of -1 here, whereas
                    // the workflow query's status filter uses the overload without a size.
                    command.AddInParameter("@statusFilter", DbType.String, -1, sFilter);
                }

				using (var reader = Provider.ExecuteReader(command))
				{
					// The out parameters are typed as IEnumerable, so the loops below cast back to
					// List to add each mapped row.
					activityInstances = new List<ActivityInstanceMetadata>();
					
					while (reader.Read())
					{
						((List<ActivityInstanceMetadata>)activityInstances).Add(CreateActivityInstanceFromReader(reader));
					}

					if (reader.NextResult())
					{
						workflowInstances = new List<WorkflowInstanceMetadata>();

						while (reader.Read())
						{
							((List<WorkflowInstanceMetadata>)workflowInstances).Add(CreateWorkflowInstanceFromReader(reader));
						}
					}
				}
			}
		}

		protected override void AddActivityInstance(ActivityInstanceMetadata activityInstance)
		{
			using (var command = Provider.CreateStoredProcCommand("spRT_AddActivityInstance"))
			{
				command.AddInParameter("@activityId", DbType.Guid, activityInstance.ActivityId);
				command.AddInParameter("@activityOldId", DbType.Int32, activityInstance.ActivityOldId);
				command.AddInParameter("@workflowInstanceId", DbType.Int64, activityInstance.WorkflowInstanceId);
				command.AddInParameter("@createdAt", DbType.DateTime, activityInstance.CreatedAt);
				command.AddInParameter("@createdById", DbType.Int32, activityInstance.CreatedById);
				command.AddInParameter("@createdByOriginalId", DbType.Int32, activityInstance.CreatedByOriginalId);
				command.AddInParameter("@status", DbType.Byte, activityInstance.Status);
				command.AddInParameter("@subStatus", DbType.Byte, activityInstance.SubStatus);
				command.AddInParameter("@sourceActivityInstanceId", DbType.Int64, activityInstance.SourceActivityInstanceId);
				command.AddOutParameter("@instanceId", DbType.Int64);

				Provider.ExecuteNonQuery(command);

				activityInstance.Id = command.Parameters["@instanceId"].GetValue<long>();
			}
		}

		protected override void CloseActivityInstance(IEnumerable<ActivityInstanceMetadata> activityInstances)
		{
			using (var command = Provider.Factory.CreateCommand())
			{
				StringBuilder sb = new StringBuilder();

				int count = 0;
				foreach (var item in activityInstances)
				{
					// Parameter names are built only from the loop counter, while the item values
					// are bound as parameters. This keeps each row's values distinct and keeps
					// data out of the SQL text.
					string id = "@i" + count;
					string status = "@s" + count;
					string completedAt = "@c" + count;

					sb.Append("exec spRT_CompleteActivityInstance");

					sb.Append(" @instanceId=" + id);
					sb.Append(",@status=" + status);
					sb.Append(",@completedAt=" + completedAt);

					command.AddInParameter(id, DbType.Int64, item.Id);
					command.AddInParameter(status, DbType.Byte, item.Status);
					command.AddInParameter(completedAt, DbType.DateTime, item.CompletedAt);

					// The line break separates consecutive exec statements in the batch.
					sb.AppendLine();

					count++;
				}

				// The batch is plain SQL text holding several exec statements, not a single
				// procedure name, so the command type must be Text.
				command.CommandType = CommandType.Text;
				command.CommandText = sb.ToString();

				Provider.ExecuteNonQuery(command);
			}
		}

        /// <summary>
        /// Sends the full mutable state of one activity instance. The key is split into a short
        /// string and an XML form first, and a null KeyValue sends null for both.
        /// </summary>
        protected override void UpdateActivityInstance(ActivityInstanceMetadata activityInstance)
        {
		    string keyValueString;
		    string keyValueExtendedString;

            ConstructActivityInstanceKeyValue(activityInstance.KeyValue, out keyValueString, out keyValueExtendedString);

			// Value is bound as DbType.Object, so its database type follows the runtime type of
			// whatever object is stored.
			Provider.ExecuteNonQuery(
				CommandType.StoredProcedure, "spRT_UpdateActivityInstance",
				Provider.CreateInParameter("@instanceId", DbType.Int64, activityInstance.Id),
				Provider.CreateInParameter("@updatedAt", DbType.DateTime, activityInstance.UpdatedAt),
				Provider.CreateInParameter("@updatedById", DbType.Int32, activityInstance.UpdatedById),
				Provider.CreateInParameter("@updatedByOriginalId", DbType.Int32, activityInstance.UpdatedByOriginalId),
				Provider.CreateInParameter("@status", DbType.Byte, activityInstance.Status),
				Provider.CreateInParameter("@subStatus", DbType.Byte, activityInstance.SubStatus),
				Provider.CreateInParameter("@result", DbType.Byte, activityInstance.Result),
				Provider.CreateInParameter("@keyValue", DbType.String, keyValueString),
				Provider.CreateInParameter("@keyExtendedValue", DbType.String, keyValueExtendedString),
				Provider.CreateInParameter("@value", DbType.Object, activityInstance.Value),
				Provider.CreateInParameter("@completedAt", DbType.DateTime, activityInstance.CompletedAt),
				Provider.CreateInParameter("@redirectFlag", DbType.Byte, activityInstance.RedirectFlag));
		}

        /// <summary>
        /// Sends all instances in one call as a structured parameter.
        /// ActivityInstanceTableParameter yields its rows lazily, so the sequence is enumerated
        /// only while the command runs. TypeName names the server-side table type, and the record
        /// column order must line up with it.
        /// </summary>
        protected override void UpdateActivityInstance(IEnumerable<ActivityInstanceMetadata> activityInstances)
        {
		    var param = new SqlParameter
		                    {
                                ParameterName = "@activityInstances", 
                                SqlDbType = SqlDbType.Structured,
                                Value = new ActivityInstanceTableParameter(activityInstances),
                                TypeName = "[dbo].[ActivityInstanceTableParameter]"
		                    };

            var command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spRT_UpdateActivityInstanceBatch");
		    command.Parameters.Add(param);

            Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// The batch counterpart of the single-instance state update: only id, status, completion
        /// time and redirect flag travel, through ActivityInstanceStateTableParameter.
        /// </summary>
        protected override void UpdateActivityInstanceState(IEnumerable<ActivityInstanceMetadata> activityInstances)
        {
            var param = new SqlParameter
                        {
                            ParameterName = "@activityInstances",
                            SqlDbType = SqlDbType.Structured,
                            Value = new ActivityInstanceStateTableParameter(activityInstances),
                            TypeName = "[dbo].[ActivityInstanceStateTableParameter]"
                        };

            var command = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                              "spRT_UpdateActivityInstanceStateBatch");
            command.Parameters.Add(param);

            Provider.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Writes the same four fields that one row of the state table parameter carries, for a
        /// single instance.
        /// </summary>
        protected override void UpdateActivityInstanceState(ActivityInstanceMetadata activityInstance)
        {
            Provider.ExecuteNonQuery(
                CommandType.StoredProcedure, "spRT_UpdateActivityInstanceState",
                Provider.CreateInParameter("@instanceId", DbType.Int64, activityInstance.Id),
                Provider.CreateInParameter("@status", DbType.Byte, activityInstance.Status),
                Provider.CreateInParameter("@completedAt", DbType.DateTime, activityInstance.CompletedAt),
                Provider.CreateInParameter("@redirectFlag", DbType.Byte, activityInstance.RedirectFlag));
        }

        protected override void DeleteActivityInstance(long activityInstanceId)
		{
			Provider.ExecuteNonQuery(
				CommandType.StoredProcedure, "spRT_DeleteActivityInstance",
				Provider.CreateInParameter("@instanceId", DbType.Int64, activityInstanceId));
		}

		/// <summary>
		/// Only the Id of the passed object is used; the object itself is not updated to reflect
		/// the rollback.
		/// </summary>
		protected override void RollbackActivityInstance(ActivityInstanceMetadata activityInstance, int userId, DateTime time)
		{
			Provider.ExecuteNonQuery(
				CommandType.StoredProcedure, "spRT_RollBackActivityInstance",
				Provider.CreateInParameter("@activityInstanceId", DbType.Int64, activityInstance.Id),
                Provider.CreateInParameter("@userId", DbType.Int32, userId),
                Provider.CreateInParameter("@rollBackDate", DbType.DateTime, time));
		}

		/// <summary>
		/// Appends one action row. The params arguments are stored as XML, and
		/// GetWorkflowInstanceLog turns them back with the same serializer type. A missing activity
		/// instance id is stored as a database NULL.
		/// </summary>
		protected override void LogWorkflowInstanceAction(long workflowInstanceId, long? activityInstanceId, string actionKey,
			int performedById, int performedByOriginalId, DateTime date, params object[] args)
		{
			var argsSerializer = new PrimitiveArgumentXmlSerializer();

			// build the serialized args object
			string serializedArgs = argsSerializer.Serialize(args);

			// cast to object to avoid parameter overloading confusions
			object activityInstanceIdObj = activityInstanceId.HasValue ? (object)activityInstanceId.Value : DBNull.Value;

			var command = Provider.CreateCommandByCommandType(System.Data.CommandType.StoredProcedure, "spRT_AddWorkflowLogRow");
			command.AddInParameter("@workflowInstanceId", System.Data.DbType.Int64, workflowInstanceId);
			command.AddInParameter("@activityInstanceId", System.Data.DbType.Int64, activityInstanceIdObj);
			command.AddInParameter("@actionKey", System.Data.DbType.String, actionKey);
			// The serialized arguments go as DbType.Xml, and they must stay in the format
			// PrimitiveArgumentXmlSerializer.Deserialize reads back.
			command.AddInParameter("@arguments", System.Data.DbType.Xml, serializedArgs);
			command.AddInParameter("@performedBy", System.Data.DbType.Int32, performedById);
			command.AddInParameter("@performedByOriginalId", System.Data.DbType.Int32, performedByOriginalId);
			command.AddInParameter("@date", System.Data.DbType.DateTime, date);

			Provider.ExecuteNonQuery(command);
		}

		/// <summary>
		/// The rows spRT_AddWorkflowLogRow wrote for the instance, in the order they were written,
		/// each with the workflow instance its activity instance started (fldSubflowId, or NULL);
		/// the arguments are read back with PrimitiveArgumentXmlSerializer.
		/// </summary>
		protected override IEnumerable<WorkflowInstanceLogEntry> GetWorkflowInstanceLog(long workflowInstanceId)
		{
			// The serializer must match the one LogWorkflowInstanceAction used to write
			// fldArguments, or the arguments will not round-trip.
			var argsSerializer = new PrimitiveArgumentXmlSerializer();
			var entries = new List<WorkflowInstanceLogEntry>();
			using (IDataReader reader = Provider.ExecuteReader(CommandType.StoredProcedure, "spRT_GetWorkflowLogRows",
				Provider.CreateInParameter("@workflowInstanceId", DbType.Int64, workflowInstanceId)))
			{
				// With no logged rows the empty list is returned, never null.
				while (reader.Read())
				{
					entries.Add(new WorkflowInstanceLogEntry
					{
						ActivityInstanceId = reader.GetNullable<long>("fldActivityInstanceId"),
						SubflowId = reader.GetNullable<long>("fldSubflowId"),
						ActionKey = reader.Get<string>("fldActionKey"),
						Arguments = argsSerializer.Deserialize(reader.Get<string>("fldArguments")),
						PerformedById = reader.Get<int>("fldPerformedBy"),
						PerformedByOriginalId = reader.Get<int>("fldPerformedByOriginalId"),
						Date = reader.Get<DateTime>("fldDate")
					});
				}
			}
			return entries;
		}

		/// <summary>
		/// The result depends only on the affected-row count the procedure reports: more than zero
		/// gives true, zero gives false. lockedUntil and now both come from the caller rather than
		/// from the server clock.
		/// </summary>
		protected override bool LockWorkflowInstance(long workflowInstanceId, DateTime lockedUntil, DateTime now)
		{
			return Provider.ExecuteNonQuery(
				CommandType.StoredProcedure, "spRT_LockWorkflowInstance",
				Provider.CreateInParameter("@instanceId", DbType.Int64, workflowInstanceId),
				Provider.CreateInParameter("@lockedUntil", DbType.DateTime, lockedUntil),
				Provider.CreateInParameter("@now", DbType.DateTime, now)) > 0;
		}

		#region Private methods

		/// <summary>
		/// Maps the reader's current row by column name, so the reader must already be positioned
		/// on a row. Nullable columns go through GetNullable, while RedirectedAt and NextRedirect
		/// use the non-nullable Get. fldMasterIWfId feeds MasterWorkflowInstanceId.
		/// </summary>
		private WorkflowInstanceMetadata CreateWorkflowInstanceFromReader(IDataReader reader)
		{
			WorkflowInstanceMetadata workflowInstance = new WorkflowInstanceMetadata();

			workflowInstance.Id = reader.Get<long>("fldId");
			workflowInstance.WorkflowId = reader.Get<Guid>("fldWorkflowId");
            workflowInstance.WorkflowOldId = reader.Get<int>("fldWorkflowOldId");
            workflowInstance.CreatedAt = reader.Get<DateTime>("fldCreatedAt");
            workflowInstance.OwnedById = reader.Get<int>("fldOwnedById");
			workflowInstance.CreatedById = reader.Get<int>("fldCreatedById");
            workflowInstance.CreatedByOriginalId = reader.Get<int>("fldCreatedByOriginalId");
            workflowInstance.UpdatedAt = reader.GetNullable<DateTime>("fldUpdatedAt");
            workflowInstance.UpdatedById = reader.GetNullable<int>("fldUpdatedById");
            workflowInstance.UpdatedByOriginalId = reader.GetNullable<int>("fldUpdatedByOriginalId");
            workflowInstance.SourceWorkflowInstanceId = reader.GetNullable<long>("fldSourceWorkflowInstanceId");
            workflowInstance.SourceActivityInstanceId = reader.GetNullable<long>("fldSourceActivityInstanceId");
            workflowInstance.MasterWorkflowInstanceId = reader.GetNullable<long>("fldMasterIWfId");

			workflowInstance.RedirectedAt = reader.Get<DateTime>("fldRedirectedAt");
            workflowInstance.DisplayField = reader.Get<string>("fldDisplayField");
			workflowInstance.IsLate = reader.Get<bool>("fldLate");
			workflowInstance.CompletedAt = reader.GetNullable<DateTime>("fldCompletedAt");
            // The status column is read straight into the enum type, so the stored byte must match
            // a WorkflowInstanceStatus value.
            workflowInstance.Status = reader.Get<WorkflowInstanceStatus>("fldStatus");

		    workflowInstance.NextRedirect = reader.Get<DateTime>("fldNextRedirectAt");
            workflowInstance.Stage = reader.Get<string>("fldStage");
            workflowInstance.LockedUntil = reader.GetNullable<DateTime>("fldLockedUntil");

			return workflowInstance;
		}

		/// <summary>
		/// Maps the current row into a new activity instance. KeyValue is rebuilt only from the XML
		/// column, and the short key column is not read back. A null or empty XML value leaves
		/// KeyValue at its default.
		/// </summary>
		private ActivityInstanceMetadata CreateActivityInstanceFromReader(IDataReader reader)
		{
			ActivityInstanceMetadata activityInstance = new ActivityInstanceMetadata();

			activityInstance.Id = reader.Get<long>("fldId");
			activityInstance.ActivityId = reader.Get<Guid>("fldActivityId");
			activityInstance.ActivityOldId = reader.Get<int>("fldActivityOldId");
			activityInstance.WorkflowInstanceId = reader.Get<long>("fldWorkflowInstanceId");
			activityInstance.SourceActivityInstanceId = reader.GetNullable<long>("fldSourceActivityInstanceId");
			activityInstance.CreatedAt = reader.Get<DateTime>("fldCreatedAt");
			activityInstance.CreatedById = reader.Get<int>("fldCreatedById");
            activityInstance.CreatedByOriginalId = reader.Get<int>("fldCreatedByOriginalId");
            activityInstance.UpdatedAt = reader.GetNullable<DateTime>("fldUpdatedAt");
            activityInstance.UpdatedById = reader.GetNullable<int>("fldUpdatedById");
            activityInstance.UpdatedByOriginalId = reader.GetNullable<int>("fldUpdatedByOriginalId");
            activityInstance.CompletedAt = reader.GetNullable<DateTime>("fldCompletedAt");
		    activityInstance.FetchedById = reader.GetNullable<int>("fldFetchedById");
            activityInstance.Status = reader.Get<ActivityInstanceStatus>("fldStatus");
            activityInstance.SubStatus = reader.Get<byte>("fldSubStatus");
            activityInstance.Result = reader.Get<ActivityInstanceResult>("fldResult");
			activityInstance.RedirectFlag = reader.Get<WorkflowRedirectMode>("fldRedirectFlag");
			activityInstance.Value = reader.Get<object>("fldValue");

            string keyValueExtendedString = reader.Get<string>("fldKeyExtendedValue");

            // Only a non-empty value is parsed, so rows written with a null key load without
            // error.
            if (!string.IsNullOrEmpty(keyValueExtendedString))
            {
                DataKey key;

                if (TryParseActivityInstanceKeyValue(keyValueExtendedString, out key))
                {
                    activityInstance.KeyValue = key;
                }
                else
                {
                    // XML that is present but cannot be parsed fails the whole read, rather than
                    // yielding an activity with a missing key.
                    throw DbThrowUtil.SqlWfExecutionFailedToParseDataRecValue(keyValueExtendedString);
                }
            }

			return activityInstance;
		}

        /// <summary>
        /// Produces the two stored forms of a key. The extended form is the full XML, set for any
        /// non-null key. The short form is set only for a single-part key: a key whose one value is
        /// 42 gives "42", and a key with two values gives null. A null key leaves both strings
        /// null.
        /// </summary>
        private static void ConstructActivityInstanceKeyValue(DataKey key, out string keyValueString, out string keyValueExtendedString)
        {
            keyValueString = null;
            keyValueExtendedString = null;

            if (key != null)
            {
                // extended key value is fully serializeable
                keyValueExtendedString = key.ToXml();

                // if has one key value, simply set it to the nvarchar sp param
                if (key.KeyValues.Length == 1)
                {
                    // The invariant culture keeps the short form stable across thread cultures, so
                    // 1.5 is always written as "1.5" and never "1,5".
                    keyValueString = Convert.ToString(key.KeyValues[0].Value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Returns false with key set to null for null or empty input, or when DataKey.FromXml
        /// throws for any reason. The caller decides how to report the failure.
        /// </summary>
        private static bool TryParseActivityInstanceKeyValue(string keyExtendedValue, out DataKey key)
        {
            key = null;

            if (string.IsNullOrEmpty(keyExtendedValue)) return false;

            // Any exception from parsing is caught here, so the method itself never throws.
            try
            {
                key = DataKey.FromXml(keyExtendedValue);
                return true;
            }
            catch { }

            return false;
        }

        #endregion
        /// <summary>
        /// Turns activity instances into rows for the batch update's table parameter. Each record's
        /// ordinals 0 through 11 follow the column order built by CreateMetadata, so adding or
        /// reordering a column means changing both places.
        /// </summary>
        class ActivityInstanceTableParameter : IEnumerable<SqlDataRecord>
        {
            private readonly IEnumerable<ActivityInstanceMetadata> activityInstances;

            internal ActivityInstanceTableParameter(IEnumerable<ActivityInstanceMetadata> activityInstances)
            {
                this.activityInstances = activityInstances;
            }

            #region IEnumerable<SqlDataRecord> Members

            /// <summary>
            /// Being an iterator, this body runs only while the consumer enumerates. Each item gets
            /// a fresh record built on the shared static metadata array.
            /// </summary>
            public IEnumerator<SqlDataRecord> GetEnumerator()
            {
                foreach (var activityInstance in this.activityInstances)
                {
                    string keyValueString;
                    string keyValueExtendedString;

                    ConstructActivityInstanceKeyValue(activityInstance.KeyValue, out keyValueString, out keyValueExtendedString);

                    var sqlRecord = new SqlDataRecord(metaData);
                    sqlRecord.SetInt64(0, activityInstance.Id);
                    // The OrNull setters write a database NULL when the nullable value has none,
                    // matching the nullable columns that the single-row update sends.
                    sqlRecord.SetDateTimeOrNull(1, activityInstance.UpdatedAt);
                    sqlRecord.SetInt32OrNull(2, activityInstance.UpdatedById);
                    sqlRecord.SetInt32OrNull(3, activityInstance.UpdatedByOriginalId);
                    sqlRecord.SetByte(4, (byte)activityInstance.Status);
                    sqlRecord.SetByte(5, activityInstance.SubStatus);
                    sqlRecord.SetByte(6, (byte)activityInstance.Result);
                    sqlRecord.SetStringOrNull(7, keyValueString);
                    sqlRecord.SetStringOrNull(8, keyValueExtendedString);
                    // Value goes into the sql_variant column, so its runtime type decides the
                    // stored type.
                    sqlRecord.SetValue(9, activityInstance.Value);
                    sqlRecord.SetDateTimeOrNull(10, activityInstance.CompletedAt);
                    sqlRecord.SetByte(11, (byte)activityInstance.RedirectFlag);
                    
                    yield return sqlRecord;
                }
            }
            
            /// <summary>
            /// Defines the row shape in ordinal order. KeyValue is limited to 50 characters and
            /// KeyExtendedValue is typed as XML, matching the two strings
            /// ConstructActivityInstanceKeyValue produces.
            /// </summary>
            static SqlMetaData[] CreateMetadata()
            {
                var metaData = new List<SqlMetaData>();

                metaData.Add(new SqlMetaData("InstanceId", SqlDbType.BigInt));
                metaData.Add(new SqlMetaData("UpdatedAt", SqlDbType.DateTime));
                metaData.Add(new SqlMetaData("UpdatedById", SqlDbType.Int));
                metaData.Add(new SqlMetaData("UpdatedByOriginalId", SqlDbType.Int));
                metaData.Add(new SqlMetaData("Status2", SqlDbType.TinyInt));
                metaData.Add(new SqlMetaData("SubStatus", SqlDbType.TinyInt));
                metaData.Add(new SqlMetaData("Result", SqlDbType.TinyInt));
                metaData.Add(new SqlMetaData("KeyValue", SqlDbType.NVarChar, 50));
                metaData.Add(new SqlMetaData("KeyExtendedValue", SqlDbType.Xml));
                metaData.Add(new SqlMetaData("Value", SqlDbType.Variant));
                metaData.Add(new SqlMetaData("CompletedAt", SqlDbType.DateTime));
                metaData.Add(new SqlMetaData("RedirectFlag", SqlDbType.TinyInt));

                return metaData.ToArray();
            }

            /// <summary>
            /// Built once when the type is first used and then shared by every record this class
            /// yields.
            /// </summary>
            static readonly SqlMetaData[] metaData = CreateMetadata();

            #endregion

            #region IEnumerable Members

            /// <summary>
            /// The non-generic enumerator simply forwards to the generic iterator, so both yield
            /// the same rows.
            /// </summary>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion
        }


        /// <summary>
        /// Like ActivityInstanceTableParameter, but each row holds only the four state columns used
        /// by the batch state update.
        /// </summary>
        class ActivityInstanceStateTableParameter : IEnumerable<SqlDataRecord>
        {
            private readonly IEnumerable<ActivityInstanceMetadata> activityInstances;

            internal ActivityInstanceStateTableParameter(IEnumerable<ActivityInstanceMetadata> activityInstances)
            {
                this.activityInstances = activityInstances;
            }

            #region IEnumerable<SqlDataRecord> Members

            public IEnumerator<SqlDataRecord> GetEnumerator()
            {
                foreach (var activityInstance in this.activityInstances)
                {
                    string keyValueString;
                    string keyValueExtendedString;

                    ConstructActivityInstanceKeyValue(activityInstance.KeyValue, out keyValueString, out keyValueExtendedString);

                    // The record is filled at ordinals 0 through 3, which must match the column
                    // order in this class's CreateMetadata.
                    var sqlRecord = new SqlDataRecord(metaData);

                    sqlRecord.SetInt64(0, activityInstance.Id);
                    sqlRecord.SetByte(1, (byte)activityInstance.Status);
                    sqlRecord.SetDateTimeOrNull(2, activityInstance.CompletedAt);
                    sqlRecord.SetByte(3, (byte)activityInstance.RedirectFlag);

                    yield return sqlRecord;
                }
            }

            /// <summary>
            /// Column order here defines the ordinals used in GetEnumerator: instance id, status,
            /// completion time, redirect flag.
            /// </summary>
            static SqlMetaData[] CreateMetadata()
            {
                var metaData = new List<SqlMetaData>();

                metaData.Add(new SqlMetaData("InstanceId", SqlDbType.BigInt));
                metaData.Add(new SqlMetaData("Status", SqlDbType.TinyInt));
                metaData.Add(new SqlMetaData("CompletedAt", SqlDbType.DateTime));
                metaData.Add(new SqlMetaData("RedirectFlag", SqlDbType.TinyInt));

                return metaData.ToArray();
            }

            /// <summary>
            /// Built once on first use of the type and shared by all records this class yields.
            /// </summary>
            static readonly SqlMetaData[] metaData = CreateMetadata();

            #endregion

            #region IEnumerable Members

            /// <summary>
            /// Forwards to the generic iterator, so both enumerators yield the same rows.
            /// </summary>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion
        }
    }
}
