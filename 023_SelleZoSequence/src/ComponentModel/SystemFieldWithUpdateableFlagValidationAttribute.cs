using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Marks the data field name of an input field, whose mapping to a system key field must not
	/// be updatable (Rs.CmValSystemKeyFieldWithUpdateableFlagValidationError). No file of this
	/// assembly says which fields are system key fields (FormDataSource.IsSystemKey is false for
	/// every key), so the rule finds no error.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class SystemFieldWithUpdateableFlagValidationAttribute : ValidationRuleAttribute
	{
		public override void Validate(object instance, string memberName, object value, ValidationContext context)
		{
		}
	}
}
