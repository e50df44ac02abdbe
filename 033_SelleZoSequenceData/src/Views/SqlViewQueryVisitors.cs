/*
 * Turns a view query's sort and filter expressions into SQL Server text, appending to a
 * StringBuilder the caller owns. Both visitors write column names and values through
 * SqlViewQueryText. It brackets identifiers and renders values as inline literals rather than
 * parameters.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using SelleZo.Sequence.Views.Query;

namespace SelleZo.Sequence.Views.Data.Sql
{
	/// <summary>
	/// Writes a view's order as a SQL Server ORDER BY list: "[Name] ASC,[Date] DESC".
	/// </summary>
	public class SqlSortViewQueryVisitor : ViewQueryVisitor
	{
		/// <summary>
		/// Supplied by the caller. A comma goes before each field whenever the builder already
		/// holds text, so the builder should start empty.
		/// </summary>
		private readonly StringBuilder builder;

		public SqlSortViewQueryVisitor(StringBuilder builder)
		{
			this.builder = builder;
		}

		public override void Visit(SortExpression expression)
		{
			foreach (var field in expression.Fields)
			{
				if (builder.Length > 0)
					builder.Append(',');
				builder.Append(SqlViewQueryText.Column(field.FieldName))
					.Append(field.Direction == ListSortDirection.Descending ? " DESC" : " ASC");
			}
		}
	}

	/// <summary>
	/// Writes a view's filter as the condition of a SQL Server WHERE clause (without the keyword):
	/// "[CaseTeamId] = 5 AND [Name] = N'O''Neil'". The view procedures take the clause as text, so
	/// values are written as escaped literals.
	/// </summary>
	public class SqlFilterViewQueryVisitor : ViewQueryVisitor
	{
		private readonly StringBuilder builder;

		public SqlFilterViewQueryVisitor(StringBuilder builder)
		{
			this.builder = builder;
		}

		public override void Visit(FilterExpression expression)
		{
			string join = expression.FilterOperator == LogicalOperator.Or ? " OR " : " AND ";
			foreach (var condition in expression.Conditions)
			{
				// As in the sort visitor, the separator depends on the builder's length.
				// Conditions already in the builder are therefore joined to these with this
				// filter's operator.
				if (builder.Length > 0)
					builder.Append(join);

				string column = SqlViewQueryText.Column(condition.AttributeName);
				// Only the first value of a condition is used, and a condition with no values
				// counts as null.
				object value = condition.Values.Count > 0 ? condition.Values[0] : null;
				switch (condition.Operator)
				{
					case ConditionOperator.Equal:
						// Equality with null is written as IS NULL, because in SQL a comparison
						// with NULL never matches.
						if (value == null || value is DBNull)
							builder.Append(column).Append(" IS NULL");
						else
							builder.Append(column).Append(" = ").Append(SqlViewQueryText.Literal(value));
						break;
					case ConditionOperator.Null:
						builder.Append(column).Append(" IS NULL");
						break;
					case ConditionOperator.NotNull:
						builder.Append(column).Append(" IS NOT NULL");
						break;
					default:
						// Any other operator throws NotSupportedException with the operator's
						// name.
						throw new NotSupportedException(condition.Operator.ToString());
				}
			}
		}
	}

	internal static class SqlViewQueryText
	{
		internal static string Column(string name)
		{
			// A closing bracket inside the name is doubled, so a]b becomes [a]]b].
			return "[" + name.Replace("]", "]]") + "]";
		}

		internal static string Literal(object value)
		{
			// Enums are written as their underlying integer, so a member whose value is 3 yields 3
			// rather than its name.
			if (value is Enum)
				value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);

			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Boolean:
					return (bool)value ? "1" : "0";
				case TypeCode.Byte:
				case TypeCode.SByte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				case TypeCode.DateTime:
					// Dates use the ISO 8601 form with a T and milliseconds, which SQL Server
					// reads the same whatever its language and date format settings. The DateTime
					// kind is not written.
					return "'" + ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
				default:
					if (value is Guid)
						return "'" + ((Guid)value).ToString("D") + "'";
					// Anything else, strings included, becomes a Unicode literal with each quote
					// doubled, so it's gives N'it''s'.
					return "N'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
			}
		}
	}
}
