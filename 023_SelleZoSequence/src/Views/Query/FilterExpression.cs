/*
 * Defines a serializable query filter tree. A FilterExpression holds conditions and child filters
 * joined by its single LogicalOperator, and each ConditionExpression names a field, an operator
 * and its operand values. Lists are created on first read, so a tree built through the default
 * constructors or filled by the data contract serializer never exposes a null list. Accept hands
 * the root to a visitor, which decides how to walk the tree.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Views.Query
{
	public enum ConditionOperator
	{
		Equal = 0,
		NotEqual = 1,
		GreaterThan = 2,
		GreaterThanOrEqual = 3,
		LessThan = 4,
		LessThanOrEqual = 5,
		Like = 6,
		NotLike = 7,
		In = 8,
		NotIn = 9,
		Between = 10,
		Null = 11,
		NotNull = 12
	}

	public enum LogicalOperator
	{
		And = 0,
		Or = 1
	}

	/// <summary>
	/// A condition on one field of a view: the field, the operator and its values.
	/// </summary>
	[DataContract, System.Serializable]
	public class ConditionExpression
	{
		private List<object> values;

		public ConditionExpression()
		{
		}

		public ConditionExpression(string attributeName, ConditionOperator conditionOperator, params object[] values)
		{
			AttributeName = attributeName;
			Operator = conditionOperator;
			// A null values array, which is also what a bare null argument becomes through params,
			// gives an empty list rather than a list holding one null.
			this.values = new List<object>(values ?? new object[0]);
		}

		[DataMember]
		public string AttributeName { get; set; }

		[DataMember]
		public ConditionOperator Operator { get; set; }

		[DataMember]
		public List<object> Values
		{
			// A null assigned through the setter is replaced by a new empty list on the next read.
			get { return values ?? (values = new List<object>()); }
			set { values = value; }
		}
	}

	/// <summary>
	/// Conditions joined by one logical operator, with nested filters joined the same way.
	/// </summary>
	[DataContract, System.Serializable]
	public class FilterExpression
	{
		private List<ConditionExpression> conditions;
		private List<FilterExpression> filters;

		public FilterExpression()
		{
		}

		public FilterExpression(LogicalOperator filterOperator)
		{
			FilterOperator = filterOperator;
		}

		[DataMember]
		public LogicalOperator FilterOperator { get; set; }

		[DataMember]
		public List<ConditionExpression> Conditions
		{
			get { return conditions ?? (conditions = new List<ConditionExpression>()); }
			set { conditions = value; }
		}

		[DataMember]
		public List<FilterExpression> Filters
		{
			get { return filters ?? (filters = new List<FilterExpression>()); }
			set { filters = value; }
		}

		public void AddCondition(string attributeName, ConditionOperator conditionOperator, params object[] values)
		{
			// Goes through the ConditionExpression constructor, so the same null rule for values
			// applies.
			Conditions.Add(new ConditionExpression(attributeName, conditionOperator, values));
		}

		public void AddFilter(FilterExpression filter)
		{
			Filters.Add(filter);
		}

		public void Accept(ViewQueryVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
