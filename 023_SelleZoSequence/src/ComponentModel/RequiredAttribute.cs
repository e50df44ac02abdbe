using System;
using System.Globalization;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// The member must have a value: null, an empty string and an empty expression fail.
	/// </summary>
	public class RequiredAttribute : ValidationRuleAttribute
	{
		/// <summary>
		/// The error text to report instead of the standard one.
		/// </summary>
		public string Message { get; set; }

		public override void Validate(object instance, string memberName, object value, ValidationContext context)
		{
			if (IsEmpty(value))
			{
				var message = string.IsNullOrEmpty(Message) ? String.Format(CultureInfo.CurrentCulture, Rs.CmValRequiredAttributeError, memberName) : Message;
				context.Errors.Add(new ValidationError(message, ValidationErrorLevel.Error, this, context.CurrentSource, value));
			}
		}

		internal static bool IsEmpty(object value)
		{
			return value == null
				|| (value is string && ((string)value).Length == 0)
				|| (value is System.Collections.ICollection && ((System.Collections.ICollection)value).Count == 0)
				|| (value is Expressions.SqExpression && ((Expressions.SqExpression)value).IsEmpty);
		}
	}
}
