/*
 * Defines a serializable rule element whose name, expression, rule type and operator type are all
 * held in the element's keyed value store through Get and Set, each under a key equal to the
 * property name.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Expressions
{
	[Serializable]
	public class BusinessRule : WorkflowElement
	{
		public string Name
		{
			get { return Get<string>("Name"); }
			set { Set<string>("Name", value); }
		}

		public SqExpression Expression
		{
			get { return Get<SqExpression>("Expression"); }
			set { Set<SqExpression>("Expression", value); }
		}

		public BusinessRuleType Type
		{
			get { return Get<BusinessRuleType>("Type"); }
			set { Set<BusinessRuleType>("Type", value); }
		}

		/// <summary>
		/// Operator that BusinessRuleExpression writes between this rule and the next one; None
		/// adds no operator text.
		/// </summary>
		public BusinessRuleOperatorType OperatorType
		{
			get { return Get<BusinessRuleOperatorType>("OperatorType"); }
			set { Set<BusinessRuleOperatorType>("OperatorType", value); }
		}
	}
}
