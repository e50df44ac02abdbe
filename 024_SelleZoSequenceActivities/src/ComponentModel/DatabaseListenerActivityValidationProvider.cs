using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Validates a database listener activity: incoming rows are matched to waiting instances by
	/// the listener's key field, so the activity must name one.
	/// </summary>
	internal sealed class DatabaseListenerActivityValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			return new DatabaseListenerActivityValidator((DatabaseListenerActivity)instance);
		}

		private sealed class DatabaseListenerActivityValidator : ActivityValidator
		{
			internal DatabaseListenerActivityValidator(DatabaseListenerActivity instance)
				: base(instance)
			{
			}

			protected override void ValidateInstance(ValidationContext context)
			{
				base.ValidateInstance(context);

				if (string.IsNullOrEmpty(((DatabaseListenerActivity)Instance).KeyField))
				{
					context.Errors.Add(new ValidationError(Rs.CmValKeyDoesNotExistInDatabase, ValidationErrorLevel.Error, null, context.SourceFullPath, null));
				}
			}
		}
	}
}
