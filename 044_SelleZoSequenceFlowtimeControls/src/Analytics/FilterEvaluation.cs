using System;
using System.Data;
using System.Globalization;
using System.Linq;

namespace SelleZo.Sequence.Analytics
{
	public partial class Filter
	{
		/// <summary>
		/// Whether a row of the dashboard's data passes the filter: its conditions and child filters
		/// all hold (And) or one of them holds (Or). A filter with neither lets every row pass.
		/// </summary>
		public bool Matches(DataRow row)
		{
			var results = Conditions.Select(c => c.Matches(row)).Concat(ChildFilters.Select(f => f.Matches(row))).ToList();
			if (results.Count == 0)
			{
				return true;
			}
			return LogicalOperator == FilterLogicalOperator.And ? results.All(r => r) : results.Any(r => r);
		}
	}

	public partial class Condition
	{
		/// <summary>Whether the row's value of the condition's column compares with the value as the operator says.</summary>
		public bool Matches(DataRow row)
		{
			DataColumn column = DataColumnReference.DataColumn;
			object value = row[column.DataField];
			bool isNull = value == null || value == DBNull.Value;
			string text = isNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
			string operand = Value == null ? string.Empty : Convert.ToString(Value, CultureInfo.InvariantCulture);

			switch (Operator)
			{
				case ComparisonOperator.IsNull:
					return isNull;
				case ComparisonOperator.IsNotNull:
				case ComparisonOperator.IsNoNull:
					return !isNull;
				case ComparisonOperator.IsEmpty:
					return string.IsNullOrEmpty(text);
				case ComparisonOperator.IsNotEmpty:
					return !string.IsNullOrEmpty(text);
			}

			if (isNull)
			{
				return Operator == ComparisonOperator.NotIn
					|| Operator == ComparisonOperator.DoesNotContain || Operator == ComparisonOperator.NotContains;
			}

			switch (Operator)
			{
				case ComparisonOperator.Contains:
					return text.IndexOf(operand, StringComparison.OrdinalIgnoreCase) >= 0;
				case ComparisonOperator.DoesNotContain:
				case ComparisonOperator.NotContains:
					return text.IndexOf(operand, StringComparison.OrdinalIgnoreCase) < 0;
				case ComparisonOperator.StartsWith:
					return text.StartsWith(operand, StringComparison.OrdinalIgnoreCase);
				case ComparisonOperator.EndsWith:
					return text.EndsWith(operand, StringComparison.OrdinalIgnoreCase);
				case ComparisonOperator.In:
					return operand.Split(',').Any(o => Compare(column, value, o.Trim()) == 0);
				case ComparisonOperator.NotIn:
					return !operand.Split(',').Any(o => Compare(column, value, o.Trim()) == 0);
				case ComparisonOperator.IsEqualToOtherColumn:
					return Compare(column, value, OtherColumnValue(row, operand)) == 0;
				case ComparisonOperator.IsGreaterThenOtherColumn:
					return Compare(column, value, OtherColumnValue(row, operand)) > 0;
			}

			int comparison = Compare(column, value, operand);
			switch (Operator)
			{
				case ComparisonOperator.IsEqualTo: return comparison == 0;
				case ComparisonOperator.GreaterThan: return comparison > 0;
				case ComparisonOperator.GreaterThanOrEqual: return comparison >= 0;
				case ComparisonOperator.LessThan: return comparison < 0;
				default: return comparison <= 0;
			}
		}

		/// <summary>The value of the column the operand names by id, in the same row.</summary>
		private string OtherColumnValue(DataRow row, string columnId)
		{
			DataColumn other = Dashboard.DataView.Columns.Single(c => c.Id == new Guid(columnId));
			return Convert.ToString(row[other.DataField], CultureInfo.InvariantCulture);
		}

		/// <summary>Compares a row's value with an operand as numbers, dates or text, by the column's type.</summary>
		private static int Compare(DataColumn column, object value, string operand)
		{
			if (column.IsNumeric)
			{
				return Convert.ToDouble(value, CultureInfo.InvariantCulture).CompareTo(double.Parse(operand, CultureInfo.InvariantCulture));
			}
			if (column.Type == DbType.Date || column.Type == DbType.DateTime || column.Type == DbType.DateTime2 || column.Type == DbType.DateTimeOffset)
			{
				return Convert.ToDateTime(value, CultureInfo.InvariantCulture).CompareTo(DateTime.Parse(operand, CultureInfo.InvariantCulture));
			}
			return string.Compare(Convert.ToString(value, CultureInfo.InvariantCulture), operand, StringComparison.OrdinalIgnoreCase);
		}
	}
}
