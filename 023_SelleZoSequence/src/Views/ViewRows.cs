using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SelleZo.Sequence.Views.Query;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// What the engine's own view services share: the rows a view selected are sorted as the
	/// settings say (their sort expression, else their sort field), cut to the page asked for,
	/// and counted into the settings (TotalRows before paging, CurrentRows after).
	/// </summary>
	internal static class ViewRows
	{
		internal static ObjectDataReader Page(IEnumerable<Dictionary<string, object>> rows, ViewSettings settings, string defaultSortField, ListSortDirection defaultDirection)
		{
			var fields = new List<SortField>();
			if (settings.SortExpression != null && !settings.SortExpression.IsEmpty)
			{
				fields.AddRange(settings.SortExpression.Fields);
			}
			else if (!string.IsNullOrEmpty(settings.SortField))
			{
				fields.Add(new SortField(settings.SortField, settings.SortDirection == SortDirection.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending));
			}
			else if (defaultSortField != null)
			{
				fields.Add(new SortField(defaultSortField, defaultDirection));
			}

			IEnumerable<Dictionary<string, object>> sorted = rows;
			IOrderedEnumerable<Dictionary<string, object>> ordered = null;
			foreach (var field in fields)
			{
				string name = field.FieldName;
				Func<Dictionary<string, object>, object> key = r => { object v; return r.TryGetValue(name, out v) && v != DBNull.Value ? v : null; };
				if (ordered == null)
					ordered = field.Direction == ListSortDirection.Descending ? sorted.OrderByDescending(key, ViewValueComparer.Default) : sorted.OrderBy(key, ViewValueComparer.Default);
				else
					ordered = field.Direction == ListSortDirection.Descending ? ordered.ThenByDescending(key, ViewValueComparer.Default) : ordered.ThenBy(key, ViewValueComparer.Default);
			}
			var all = (ordered ?? sorted).ToList();

			settings.TotalRows = all.Count;
			var page = settings.PageSize > 0
				? all.Skip((Math.Max(settings.PageNum, 1) - 1) * settings.PageSize).Take(settings.PageSize).ToList()
				: all;
			settings.CurrentRows = page.Count;
			return new ObjectDataReader(page.Select(r => new ObjectDataRecord(r)).ToList());
		}

		/// <summary>
		/// Counts a view's records per process (WorkflowSpaceId and WorkflowName): one row per
		/// process, in the order first met, with its Count; add sets the row's other values from
		/// each record (first: the process's first record).
		/// </summary>
		internal static List<Dictionary<string, object>> PerProcess(ObjectDataReader reader, Action<Dictionary<string, object>, ObjectDataRecord, bool> add)
		{
			var rows = new List<Dictionary<string, object>>();
			var processes = new Dictionary<string, Dictionary<string, object>>();
			foreach (ObjectDataRecord record in reader)
			{
				string key = Convert.ToString(record["WorkflowSpaceId"]) + "|" + Convert.ToString(record["WorkflowName"]);
				Dictionary<string, object> row;
				bool first = !processes.TryGetValue(key, out row);
				if (first)
				{
					row = new Dictionary<string, object>
					{
						{ "WorkflowSpaceId", record["WorkflowSpaceId"] },
						{ "WorkflowName", record["WorkflowName"] },
						{ "Count", 0 }
					};
					processes.Add(key, row);
					rows.Add(row);
				}

				row["Count"] = (int)row["Count"] + 1;
				add(row, record, first);
			}
			return rows;
		}

		/// <summary>
		/// A filtered view keeps the rows that hold each filter field's value.
		/// </summary>
		internal static bool MatchesFilterFields(Dictionary<string, object> row, Dictionary<string, object> filterFields)
		{
			if (filterFields == null)
				return true;

			foreach (var filter in filterFields)
			{
				object value;
				if (!row.TryGetValue(filter.Key, out value) || !object.Equals(Convert.ToString(value), Convert.ToString(filter.Value)))
					return false;
			}
			return true;
		}

		/// <summary>
		/// A view keeps the rows its filter expression (a grid column's filter, a service's default
		/// filter) holds for: each condition names a row field, compared as the database compares
		/// (a value is read as the field's type; text without regard to case; Like takes % and _
		/// wildcards; a missing value meets only Null, Equal to nothing and NotEqual to something);
		/// the conditions and the nested filters are joined by the filter's operator.
		/// </summary>
		internal static bool MatchesFilter(Dictionary<string, object> row, FilterExpression filter)
		{
			if (filter == null)
				return true;

			var results = filter.Conditions.Select(c => Matches(row, c))
				.Concat(filter.Filters.Where(f => f != null).Select(f => MatchesFilter(row, f))).ToList();
			return filter.FilterOperator == LogicalOperator.Or ? results.Count == 0 || results.Contains(true) : !results.Contains(false);
		}

		static bool Matches(Dictionary<string, object> row, ConditionExpression condition)
		{
			object value;
			if (!row.TryGetValue(condition.AttributeName, out value) || value == DBNull.Value)
				value = null;
			List<object> values = condition.Values.Where(v => v != null && v != DBNull.Value).ToList();
			object first = values.FirstOrDefault();

			switch (condition.Operator)
			{
				case ConditionOperator.Null:
					return value == null;
				case ConditionOperator.NotNull:
					return value != null;
				case ConditionOperator.Equal:
					return first == null ? value == null : value != null && CompareValues(value, first) == 0;
				case ConditionOperator.NotEqual:
					return value != null && (first == null || CompareValues(value, first) != 0);
			}

			if (value == null || first == null)
				return false;

			switch (condition.Operator)
			{
				case ConditionOperator.GreaterThan:
					return CompareValues(value, first) > 0;
				case ConditionOperator.GreaterThanOrEqual:
					return CompareValues(value, first) >= 0;
				case ConditionOperator.LessThan:
					return CompareValues(value, first) < 0;
				case ConditionOperator.LessThanOrEqual:
					return CompareValues(value, first) <= 0;
				case ConditionOperator.Like:
				case ConditionOperator.NotLike:
					string pattern = "^" + Regex.Escape(Convert.ToString(first, CultureInfo.InvariantCulture)).Replace("%", ".*").Replace("_", ".") + "$";
					return Regex.IsMatch(Convert.ToString(value, CultureInfo.InvariantCulture), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline)
						== (condition.Operator == ConditionOperator.Like);
				case ConditionOperator.In:
				case ConditionOperator.NotIn:
					return values.Any(v => CompareValues(value, v) == 0) == (condition.Operator == ConditionOperator.In);
				case ConditionOperator.Between:
					return values.Count > 1 && CompareValues(value, values[0]) >= 0 && CompareValues(value, values[1]) <= 0;
				default:
					return false;
			}
		}

		/// <summary>
		/// Compares a row's value with a filter's value read as the row value's type (an enum by
		/// name or number); text, and values that can't be read so, compare as text without case.
		/// </summary>
		static int CompareValues(object value, object other)
		{
			Type type = value.GetType();
			object converted = null;
			try
			{
				if (other.GetType() == type)
					converted = other;
				else if (type.IsEnum)
					converted = other is string ? Enum.Parse(type, (string)other, true) : Enum.ToObject(type, other);
				else if (type == typeof(Guid))
					converted = new Guid(Convert.ToString(other, CultureInfo.InvariantCulture));
				else if (value is IConvertible && other is IConvertible)
					converted = Convert.ChangeType(other, type, CultureInfo.InvariantCulture);
			}
			catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
			{
			}

			if (converted != null && !(value is string) && value is IComparable)
				return ((IComparable)value).CompareTo(converted);
			return string.Compare(Convert.ToString(value, CultureInfo.InvariantCulture), Convert.ToString(other, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
		}

		internal static bool Contains(string text, string search)
		{
			return string.IsNullOrEmpty(search) || (text != null && text.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0);
		}
	}

	/// <summary>
	/// Compares the values of one sort field: nulls first, values of one type by their own order.
	/// </summary>
	internal sealed class ViewValueComparer : IComparer<object>
	{
		internal static readonly ViewValueComparer Default = new ViewValueComparer();

		public int Compare(object x, object y)
		{
			if (x == null || y == null)
				return x == null ? (y == null ? 0 : -1) : 1;

			var comparable = x as IComparable;
			if (comparable != null && x.GetType() == y.GetType())
				return comparable.CompareTo(y);

			return string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCulture);
		}
	}
}
