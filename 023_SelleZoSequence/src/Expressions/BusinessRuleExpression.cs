/*
 * Combines an ordered list of business rules into one expression text. BuildExpressionString walks
 * BusinessRules and wraps each rule's own expression text in parentheses. An empty text is
 * replaced with "1 = 1", and each rule is joined to the one before it by the operator stored on
 * that earlier rule. ToString builds a similar string from the rule names instead of their
 * expressions.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Expressions.Configuration;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using Expressions = System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions
{
	[Serializable]
	public sealed class BusinessRuleExpression : SqExpression
	{
		/// <summary>
		/// Stands in for a rule whose expression text is empty, so the parentheses never end up
		/// empty.
		/// </summary>
		const string trueBusinessRuleExpressionString = "1 = 1";

		#region Properties

		public BusinessRuleCollection BusinessRules
		{
			get { return GetOrCreate<BusinessRuleCollection>("BusinessRules"); }
		}

		#endregion

		protected internal override SqExpressionFormat Format
		{
			get { return SqExpressionFormat.Object; }
		}

		public override string ToString(IServiceProvider provider)
		{
			var sb = new StringBuilder();
			var operatorType = BusinessRuleOperatorType.None;

			foreach (BusinessRule businessRule in BusinessRules)
			{
				businessRule.Expression.ToString(provider);

				// The operator comes from the previous rule, so the first rule gets no leading
				// operator; for example, rules A (operator X) and B (None) give "A X B ".
				if (operatorType != BusinessRuleOperatorType.None)
					sb.Append(" " + operatorType.ToString() + " ");

				sb.Append(businessRule.Name);

				if (businessRule.OperatorType == BusinessRuleOperatorType.None)
					sb.Append(" ");
				
				operatorType = businessRule.OperatorType;
			}

			return sb.ToString();
		}

		protected internal override void BuildExpressionString(StringBuilder sb)
		{
			var operatorType = BusinessRuleOperatorType.None;

			foreach (BusinessRule businessRule in BusinessRules)
			{
				var expressionSb = new StringBuilder();
				// Each rule's expression writes into its own builder so an empty result can be
				// detected before anything is appended to the shared one.
				businessRule.Expression.BuildExpressionString(expressionSb);
				string expressionStr = expressionSb.ToString();

				if (operatorType != BusinessRuleOperatorType.None)
					sb.Append(" " + operatorType.ToString() + " ");

				sb.Append("(");

				if (string.IsNullOrEmpty(expressionStr))
					sb.Append(trueBusinessRuleExpressionString);
				else
					sb.Append(expressionStr);

				sb.Append(")");

				// If a rule with None is followed by another rule, the next one is appended after
				// just this space, with no operator between them.
				if (businessRule.OperatorType == BusinessRuleOperatorType.None)
					sb.Append(" ");

				operatorType = businessRule.OperatorType;
			}
		}
	}
}
