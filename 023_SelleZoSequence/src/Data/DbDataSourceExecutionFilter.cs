using System;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// The conditions a table query must meet, all joined by AND, in the order added.
	/// </summary>
	[Serializable]
	public class DbDataSourceExecutionFilter : Collection<DbDataSourceExecutionFilterItem>
	{
		public void Add(string columnName, object columnValue, DbComparisonOperator comparisonOperator)
		{
			Add(new DbDataSourceExecutionFilterItem(columnName, columnValue, comparisonOperator));
		}
	}
}
