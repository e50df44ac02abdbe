using System;
using System.Globalization;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Validates the organization (Obs) id of a user recipient: the user must exist and be active.
	/// An unset id (0 or less) and a missing Obs service are not checked.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ObsRecipientValidationAttribute : ValidationRuleAttribute
	{
		public override void Validate(object instance, string memberName, object value, ValidationContext context)
		{
			if (!(value is int) || (int)value <= 0 || !(instance is Messaging.UserRecipient))
				return;

			var service = context.Provider.GetService(typeof(IObsService)) as IObsService;
			if (service == null)
				return;

			var user = service.GetUserByUserId((int)value);
			if (user == null)
			{
				context.Errors.Add(new ValidationError(String.Format(CultureInfo.CurrentCulture, Rs.CmValObsRecipientValidationError, value), ValidationErrorLevel.Error, this, context.CurrentSource, value));
			}
			else if (!user.IsActive)
			{
				context.Errors.Add(new ValidationError(String.Format(CultureInfo.CurrentCulture, Rs.CmValObsRecipientUserInactiveValidationError, user.UserName), ValidationErrorLevel.Warning, this, context.CurrentSource, value));
			}
		}
	}
}
