using System;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Marks the data field name of an input field, whose mapping to a system key field must not
	/// be updatable (Rs.CmValSystemKeyFieldWithUpdateableFlagValidationError). The system key fields
	/// are those that the form activities' data sources fill themselves: the workflow instance
	/// (fldIWfId), the activity instance (fldIActId) and the task (fldAIId), matched ignoring case,
	/// as the studio's form table editor lists them.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class SystemFieldWithUpdateableFlagValidationAttribute : ValidationRuleAttribute
	{
		static readonly string[] SystemKeyFields = { "fldIWfId", "fldIActId", "fldAIId" };

		public override void Validate(object instance, string memberName, object value, ValidationContext context)
		{
			var field = instance as InputField;
			string name = value as string;
			if (field == null || !field.IsUpdatable || name == null || !SystemKeyFields.Contains(name, StringComparer.InvariantCultureIgnoreCase))
				return;

			context.Errors.Add(new ValidationError(String.Format(CultureInfo.CurrentCulture, Rs.CmValSystemKeyFieldWithUpdateableFlagValidationError, field.Form == null ? null : field.Form.Title, name),
				ValidationErrorLevel.Error, this, context.CurrentSource, value));
		}
	}
}
