/*
 * Supplies a validator for subform fields. It runs the base workflow element checks, then reports
 * an error when the field has a data source resolver but its DataSource is null.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Validates a subform field: besides its members, the data source it names must resolve.
	/// </summary>
	public sealed class SubformValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			Guard.ArgumentNotNull("instance", instance);
			// The instance must be a SubformField, or the cast fails.
			return new SubformValidator((SubformField)instance);
		}

		private sealed class SubformValidator : WorkflowElementValidator
		{
			internal SubformValidator(SubformField instance)
				: base(instance)
			{
			}

			protected override void ValidateInstance(ValidationContext context)
			{
				base.ValidateInstance(context);

				var field = (SubformField)base.Instance;
				// A field without a resolver skips this check.
				if (field.DataSourceResolver != null && field.DataSource == null)
				{
					string message = string.Format(Rs.CmValSubFormSourceValidationError, field.Name);
					context.Errors.Add(new ValidationError(message, ValidationErrorLevel.Error, null, context.SourceFullPath, null));
				}
			}
		}
	}
}
