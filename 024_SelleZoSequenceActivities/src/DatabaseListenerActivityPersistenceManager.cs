/*
 * Persists a database listener's source fields, and refuses a schema that would clash with other
 * listeners on the same table. Persist runs the base logic only when the table data source has
 * command text. GetPersistanceFields reads the schema of the source query and checks it against
 * every other listener of this type in the same space that names the same table. A listener that
 * differs in source query, connection name or key field must still produce an identical field
 * list, or persisting throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;

using SelleZo.Sequence.Activities.Utility;

namespace SelleZo.Sequence.Activities
{
	internal sealed class DatabaseListenerActivityPersistenceManager : ActivityPersistenceManager
	{
		#region Constructor

		internal DatabaseListenerActivityPersistenceManager(DataBoundActivity activity)
			: base(activity)
		{ }

		#endregion

		/// <summary>
		/// Persist activity data into storages.
		/// <para>This manager do nothing if command text is not set for the data source.</para>
		/// </summary>
		public override void Persist()
		{
			if (!string.IsNullOrEmpty(Activity.DataSource.CommandText))
			{
				base.Persist();
			}
		}

		protected override IEnumerable<IDbDataField> GetMandatoryFields()
		{
			// No system fields are required, so the reserved-name check in
			// GetSourceDataSourceFields has no names to test.
			return Enumerable.Empty<DbDataField>();
		}

		protected override IEnumerable<IDbDataField> GetPersistanceFields()
		{
			return GetSourceDataSourceFieldsWithCheck();
		}

		private IEnumerable<IDbDataField> GetSourceDataSourceFieldsWithCheck()
		{
			DatabaseListenerActivity activity = (DatabaseListenerActivity)Activity;
			IEnumerable<IDbDataField> fields =
				GetSourceDataSourceFields();

			// If the activity is not attached to a workflow, the workflow is looked up by activity
			// id through the engine.
			Workflow currentWorkflow =
                activity.Workflow ??
                WfUtil.GetWorkflowByActivityId(Engine, activity.Id);

            string tableName = activity.DataSource.CommandText;
            var activities = currentWorkflow.Space.Workflows.SelectMany(wf => wf.Activities);
            var workflowActivity =  activities.OfType<DatabaseListenerActivity>();
            // Only the table text of DataSource is matched, ignoring case, so "Orders" and
            // "orders" are the same table. The activity itself is excluded by Id.
            List<DatabaseListenerActivity> otherActivities = workflowActivity.Where(
                a => a.Id != activity.Id &&
					 string.Compare(a.DataSource.CommandText, tableName, true) == 0).ToList();

			if (otherActivities.Count > 0)
			{
				foreach (DatabaseListenerActivity otherActivity in otherActivities)
				{
					// compare only if activities are not equal
					if (string.Compare(otherActivity.CommandText, activity.CommandText, true) != 0 ||
						string.Compare(otherActivity.ConnectionStringName, activity.ConnectionStringName, true) != 0 ||
						string.Compare(otherActivity.KeyField, activity.KeyField, true) != 0)
					{
						// A throwaway manager is created only to read the other listener's source
						// schema with the same mapping rules.
						DatabaseListenerActivityPersistenceManager otherActivityPM =
							new DatabaseListenerActivityPersistenceManager(otherActivity);
						IEnumerable<IDbDataField> otherFields =
							otherActivityPM.GetSourceDataSourceFields();

						if (!CompareFields(fields, otherFields))
						{
							throw new InvalidOperationException(
								Rs.ExDatabaseListenerActivitySharedDataSourceCanNotBeAltered);
						}
					}
				}
			}
			return fields;
		}

		private IEnumerable<IDbDataField> GetSourceDataSourceFields()
		{
			IEnumerable<IDbDataField> queryFields = null;

			DatabaseListenerActivity activity = (DatabaseListenerActivity)Activity;
			if (!string.IsNullOrEmpty(activity.SourceDataSource.CommandText))
			{
				IDbDataSourceExecutor ex = (IDbDataSourceExecutor)activity.SourceDataSource.GetExecutor();
				DataSourceExecutionContext dsContext = new DataSourceExecutionContext();
				// The schema query is kept out of any ambient transaction. ToList inside the try
				// forces the lazy Select to run here, so read errors are wrapped below and not
				// thrown later.
				using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Suppress))
				{
					try
					{
						// Each schema row becomes a field. A long column gets size int.MaxValue,
						// and otherwise ColumnSize is used. Only a column whose name exactly
						// matches KeyField, case included, is marked as PrimaryKey.
						queryFields = ex.GetSchemaTable(dsContext).AsEnumerable().Select(
							dbField => new DbDataField(
								dbField.Field<string>("ColumnName"),
								DbTypeConvertor.ToDbType(dbField.Field<Type>("DataType")),
								//int.MaxValue is for NTEXT/NVARCHAR(Max) fields when Size in schema is -1.
								(dbField.Field<bool>("IsLong") ? int.MaxValue : dbField.Field<int?>("ColumnSize")),
								dbField.Field<bool>("AllowDBNull"),
								dbField.Field<string>("ColumnName") == activity.KeyField ? DbKeyType.PrimaryKey : DbKeyType.None)).OfType<IDbDataField>().ToList();
					}
					catch(Exception ex2)
					{
						throw new DataException(RsUtil.Format(Rs.ExDatabaseListenerFailedToRetrieveSourceDataSourceSchema, ex2.Message));
					}

					scope.Complete();
				}

				// check system fields
				foreach (IDbDataField field in GetMandatoryFields())
				{
					// A source column may not reuse a mandatory field name, compared ignoring
					// case.
					if (queryFields.Any(qf => string.Compare(qf.DbFieldName, field.DbFieldName, true) == 0))
					{
						throw new InvalidOperationException(RsUtil.Format(
							Rs.ExDatabaseListenerActivitySystemFieldNameInSourceDataSource, field.DbFieldName));
					}
				}
			}
			else
			{
				// Without a source query the result is an empty list, never null.
				queryFields = new List<IDbDataField>();
			}

			return queryFields;
		}

		/// <summary>
		/// Compares query fields.
		/// </summary>
		/// <param name="queryFields1">First collection of fields.</param>
		/// <param name="queryFields2">Second collection of fields.</param>
		/// <returns><c>true</c> if all fields equals, otherwise <c>false</c>.</returns>
		/// <exception cref="System.ArgumentNullException">If any of parameters is null reference.</exception>
		private bool CompareFields(IEnumerable<IDbDataField> queryFields1, IEnumerable<IDbDataField> queryFields2)
		{
			// Both lists are sorted by name ignoring case, so order does not matter. {Id, Name}
			// and {name, ID} line up pair by pair, and then match if type, size, nullability and
			// key type also agree.
			List<IDbDataField> qf1 = queryFields1.OrderBy(f => f.DbFieldName,
				StringComparer.InvariantCultureIgnoreCase).ToList();

			List<IDbDataField> qf2 = queryFields2.OrderBy(f => f.DbFieldName,
				StringComparer.InvariantCultureIgnoreCase).ToList();

			if (qf1.Count != qf2.Count)
			{
				return false;
			}

			for (int i = 0; i < qf1.Count; i++)
			{
				// The casts expect every field to be a DbDataField, as GetSourceDataSourceFields
				// creates.
				DbDataField p1 = (DbDataField)qf1[i];
				DbDataField p2 = (DbDataField)qf2[i];

				if (!(string.Compare(p1.DbFieldName, p2.DbFieldName, true) == 0 &&
					p1.DbFieldType == p2.DbFieldType &&
					p1.DbFieldSize == p2.DbFieldSize &&
					p1.DbFieldIsNullable == p2.DbFieldIsNullable &&
					p1.DbKeyType == p2.DbKeyType))
				{
					return false;
				}
			}

			return true;
		}
	}
}
