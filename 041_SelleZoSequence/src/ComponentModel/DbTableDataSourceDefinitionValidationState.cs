using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// What one validation run found out about a table: whether it exists in the database. Asked
	/// once per table and run (kept in the validation context's state), since several queries of a
	/// model may use the same table.
	/// </summary>
	internal sealed class DbTableDataSourceDefinitionValidationState
	{
		private const string StateKey = "DbTableDataSourceDefinitionValidationStates";

		private DbTableDataSourceDefinitionValidationState(bool exists)
		{
			this.Exists = exists;
		}

		internal bool Exists { get; private set; }

		/// <summary>
		/// The state of the table of the model's data sources (context state "ModelDataSources")
		/// with this full name. A table no definition names, or that cannot be reached, counts as one
		/// that does not exist.
		/// </summary>
		internal static DbTableDataSourceDefinitionValidationState GetTableDataSourceStateFromContext(ValidationContext context, string tableFullName)
		{
			var states = context.State[StateKey] as Dictionary<string, DbTableDataSourceDefinitionValidationState>;
			if (states == null)
			{
				states = new Dictionary<string, DbTableDataSourceDefinitionValidationState>(StringComparer.OrdinalIgnoreCase);
				context.State[StateKey] = states;
			}

			var key = tableFullName ?? string.Empty;
			DbTableDataSourceDefinitionValidationState state;
			if (!states.TryGetValue(key, out state))
			{
				DbTableDataSourceDefinition definition = null;
				var dataSources = context.State["ModelDataSources"] as DataSourceDefinitionCollection;
				if (dataSources != null)
				{
					foreach (var dataSource in dataSources)
					{
						var table = dataSource as DbTableDataSourceDefinition;
						if (table != null && string.Equals(table.TableFullName, key, StringComparison.OrdinalIgnoreCase))
						{
							definition = table;
							break;
						}
					}
				}

				bool exists = false;
				if (definition != null)
				{
					try
					{
						using (var tableManager = definition.CreateTableManager())
						{
							exists = tableManager.Exists();
						}
					}
					catch (Exception)
					{
						exists = false;
					}
				}

				state = new DbTableDataSourceDefinitionValidationState(exists);
				states[key] = state;
			}

			return state;
		}
	}
}
