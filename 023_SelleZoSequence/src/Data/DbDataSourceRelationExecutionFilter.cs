using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Conditions of a query joined through relations, grouped by relation name.
	/// </summary>
	[Serializable]
	public class DbDataSourceRelationExecutionFilter : Dictionary<string, DbDataSourceExecutionFilter>
	{
		/// <summary>
		/// Adds an equality condition on a column of the named relation.
		/// </summary>
		public void Add(string relationName, string columnName, object columnValue)
		{
			Add(relationName, columnName, columnValue, DbComparisonOperator.Equals);
		}

		public void Add(string relationName, string columnName, object columnValue, DbComparisonOperator comparisonOperator)
		{
			DbDataSourceExecutionFilter filter;
			if (!TryGetValue(relationName, out filter))
			{
				filter = new DbDataSourceExecutionFilter();
				Add(relationName, filter);
			}
			filter.Add(columnName, columnValue, comparisonOperator);
		}
	}
}
