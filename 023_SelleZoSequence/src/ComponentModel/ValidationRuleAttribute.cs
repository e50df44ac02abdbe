using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Base of the attributes that validate the member they are put on.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
	public abstract class ValidationRuleAttribute : Attribute, IValidationRule
	{
		public abstract void Validate(object instance, string memberName, object value, ValidationContext context);
	}
}
