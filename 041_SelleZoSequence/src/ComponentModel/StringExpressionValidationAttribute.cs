using System;
using System.Globalization;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Checks that a string member holds an expression that parses: a template with {...} parts
	/// when IsParenthesized, else a bare expression. An empty value passes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	internal sealed class StringExpressionValidationAttribute : ValidationRuleAttribute
	{
		public bool IsParenthesized { get; set; }

		public override void Validate(object instance, string memberName, object value, ValidationContext context)
		{
			var text = value as string;
			if (string.IsNullOrEmpty(text))
				return;

			var expression = SqExpression.Create(text, this.IsParenthesized ? SqExpressionFormat.String : SqExpressionFormat.Object);
			try
			{
				expression.Parse(context.ExpressionContext ?? ExpressionParseContext.Create());
			}
			catch (Exception ex)
			{
				context.Errors.Add(new ValidationError(String.Format(CultureInfo.CurrentCulture, Rs.CmValExpressionInvalid, text, ex.Message), ValidationErrorLevel.Error, this, context.CurrentSource, value));
			}
		}
	}
}
