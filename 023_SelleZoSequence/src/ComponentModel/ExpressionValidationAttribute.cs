/*
 * Validation rule for members that hold expressions, given either as an expression object or as
 * text that is turned into one with the configured Format. An empty value fails only when the
 * member is required. Otherwise the expression is parsed against the innermost expression context
 * of the validation, and its return type is checked against ExpectedType. Every problem is added
 * to the context's error list instead of being thrown.
 */
using System;
using System.Globalization;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Validates an expression member: it must be given when IsRequired, must parse in the
	/// current expression context, and must return ExpectedType (or, with UseTypeConvert, a value
	/// convertible to it).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class ExpressionValidationAttribute : ValidationRuleAttribute
	{
		/// <summary>
		/// Defaults to true. The setter also records that the value was set explicitly, which
		/// UseTypeConvertSet reports.
		/// </summary>
		private bool useTypeConvert = true;

		public bool IsRequired { get; set; }

		public SqExpressionFormat Format { get; set; }

		public Type ExpectedType { get; set; }

		public bool UseTypeConvert
		{
			get { return useTypeConvert; }
			set
			{
				useTypeConvert = value;
				UseTypeConvertSet = true;
			}
		}

		public bool UseTypeConvertSet { get; private set; }

		public override void Validate(object instance, string memberName, object value, ValidationContext context)
		{
			var expression = value as SqExpression;
			// Values that are neither an expression nor a string leave expression null, so they
			// are treated like an empty value.
			if (expression == null && value is string)
			{
				expression = SqExpression.Create((string)value, Format);
			}

			if (expression == null || expression.IsEmpty)
			{
				if (IsRequired)
				{
					context.Errors.Add(new ValidationError(String.Format(CultureInfo.CurrentCulture, Rs.CmValRequiredAttributeError, memberName), ValidationErrorLevel.Error, this, context.CurrentSource, value));
				}
				return;
			}

			// Uses the top of the expression context stack, or a freshly created context when the
			// stack is empty.
			ExpressionParseContext parseContext = context.ExpressionContextStack.Count > 0 ? context.ExpressionContextStack.Peek() : ExpressionParseContext.Create();
			Type returnType;
			try
			{
				// Any exception raised while parsing becomes a single validation error that
				// carries its message, and checking stops there.
				returnType = expression.Parse(parseContext).Body.Type;
			}
			catch (Exception ex)
			{
				context.Errors.Add(new ValidationError(String.Format(CultureInfo.CurrentCulture, Rs.CmValExpressionInvalid, expression.ToString(), ex.Message), ValidationErrorLevel.Error, this, context.CurrentSource, value));
				return;
			}

			// Skipped when ExpectedType is null. With UseTypeConvert on, an object return type is
			// accepted without checking for a converter.
			if (ExpectedType != null && !ExpectedType.IsAssignableFrom(returnType)
				&& !(UseTypeConvert && returnType == typeof(object)))
			{
				// A return type that cannot be assigned to ExpectedType then passes only if type
				// conversion is on and the TypeDescriptor converter of that type can convert to
				// ExpectedType.
				if (!UseTypeConvert || !System.ComponentModel.TypeDescriptor.GetConverter(returnType).CanConvertTo(ExpectedType))
				{
					context.Errors.Add(new ValidationError(String.Format(CultureInfo.CurrentCulture, Rs.CmValExpressionInvalidReturnType, ExpectedType), ValidationErrorLevel.Error, this, context.CurrentSource, value));
				}
			}
		}
	}
}
