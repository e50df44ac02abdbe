/*
 * Parses a default value text as an expression and compares the type of the parsed body with the
 * CLR type for the property's kind and nullability. Problems are added to the context's error list
 * rather than thrown, and checking stops after the first one.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Checks the default value expression of an entity property: it must parse, and its value must
	/// fit (or convert to) the property's type. An empty value passes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class DefaultValueTypeValidationRuleAttribute : ValidationRuleAttribute
	{
		public override void Validate(object instance, string memberName, object value, ValidationContext context)
		{
			var text = value as string;
			var property = instance as EntityPropertyBuilder;
			if (string.IsNullOrEmpty(text) || property == null)
				return;

			Type returnType;
			try
			{
				// A new parse context is used when the validation context carries none. Any parse
				// failure lands in the catch and is reported with the parser's own message.
				returnType = SqExpression.Object(text).Parse(context.ExpressionContext ?? ExpressionParseContext.Create()).Body.Type;
			}
			catch (Exception ex)
			{
				context.Errors.Add(new ValidationError(String.Format(CultureInfo.CurrentCulture, Rs.CmValExpressionInvalid, text, ex.Message), ValidationErrorLevel.Error, this, context.CurrentSource, value));
				return;
			}

			var expectedType = EntityTypeKindConverter.GetType(property.TypeKind, property.Nullable);
			// The value passes if the expected type can hold it, if the expression is typed as
			// object, or if the returned type's TypeDescriptor converter can convert to the
			// expected type. Only when all three fail is an error added.
			if (!expectedType.IsAssignableFrom(returnType) && returnType != typeof(object)
				&& !TypeDescriptor.GetConverter(returnType).CanConvertTo(expectedType))
			{
				context.Errors.Add(new ValidationError(String.Format(CultureInfo.CurrentCulture, Rs.CmValExpressionInvalidReturnType, expectedType), ValidationErrorLevel.Error, this, context.CurrentSource, value));
			}
		}
	}
}
