using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// What a view is asked for: the page, the order and the filter; each view's settings add
	/// its own scope. A view service creates the settings its data provider reads.
	/// </summary>
	[Serializable]
	public abstract class ViewSettings
	{
		protected ViewSettings()
		{
			PageNum = 1;
			PageSize = 50;
		}

		/// <summary>
		/// The page to return, counted from 1.
		/// </summary>
		public int PageNum { get; set; }

		public int PageSize { get; set; }

		public SortExpression SortExpression { get; set; }

		public FilterExpression FilterExpression { get; set; }
	}

	public enum ConditionOperator
	{
		Equal
	}

	/// <summary>
	/// One condition of a filter: a field compared with a value.
	/// </summary>
	[Serializable]
	public sealed class FilterCondition
	{
		public FilterCondition(string fieldName, ConditionOperator conditionOperator, object value)
		{
			if (string.IsNullOrEmpty(fieldName))
				throw new ArgumentNullException(nameof(fieldName));

			FieldName = fieldName;
			Operator = conditionOperator;
			Value = value;
		}

		public string FieldName { get; }

		public ConditionOperator Operator { get; }

		public object Value { get; }
	}

	/// <summary>
	/// The conditions a view's rows must all meet.
	/// </summary>
	[Serializable]
	public class FilterExpression
	{
		private readonly List<FilterCondition> conditions = new List<FilterCondition>();

		public IList<FilterCondition> Conditions
		{
			get { return conditions; }
		}

		public void AddCondition(string fieldName, ConditionOperator conditionOperator, object value)
		{
			conditions.Add(new FilterCondition(fieldName, conditionOperator, value));
		}

		public void Accept(ViewQueryVisitor visitor)
		{
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// One field a view is ordered by.
	/// </summary>
	[Serializable]
	public sealed class SortField
	{
		public SortField(string fieldName, ListSortDirection direction)
		{
			if (string.IsNullOrEmpty(fieldName))
				throw new ArgumentNullException(nameof(fieldName));

			FieldName = fieldName;
			Direction = direction;
		}

		public string FieldName { get; }

		public ListSortDirection Direction { get; }
	}

	/// <summary>
	/// The fields a view is ordered by, first one first.
	/// </summary>
	[Serializable]
	public class SortExpression
	{
		private readonly List<SortField> fields = new List<SortField>();

		public IList<SortField> Fields
		{
			get { return fields; }
		}

		public void AddField(string fieldName, ListSortDirection direction)
		{
			fields.Add(new SortField(fieldName, direction));
		}

		public void Accept(ViewQueryVisitor visitor)
		{
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// Turns a view's sort and filter into a data source's own query text.
	/// </summary>
	public abstract class ViewQueryVisitor
	{
		public virtual void Visit(SortExpression expression)
		{
		}

		public virtual void Visit(FilterExpression expression)
		{
		}
	}
}
