using System;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// One condition of a <see cref="DbDataSourceExecutionFilter"/>: column, operator and value.
	/// </summary>
	[Serializable]
	public sealed class DbDataSourceExecutionFilterItem
	{
		public DbDataSourceExecutionFilterItem(string columnName, object columnValue, DbComparisonOperator comparisonOperator)
		{
			ColumnName = columnName;
			ColumnValue = columnValue;
			ComparisonOperator = comparisonOperator;
		}

		public string ColumnName { get; }

		public object ColumnValue { get; }

		public DbComparisonOperator ComparisonOperator { get; }
	}
}
