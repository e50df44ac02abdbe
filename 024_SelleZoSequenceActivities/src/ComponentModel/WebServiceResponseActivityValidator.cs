/*
 * Checks that a web service output or fault step points at a listener activity. The caller passes
 * in the step's input reference and the unsupported-type message, a format string that takes the
 * step's name.
 */
using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// The validator of the web service output and fault steps (see WebServiceOutputActivityValidationProvider).
	/// </summary>
	internal sealed class WebServiceResponseActivityValidator : ActivityValidator
	{
		private readonly ActivityReference inputActivity;
		private readonly string unsupportedTypeMessage;

		internal WebServiceResponseActivityValidator(Activity instance, ActivityReference inputActivity, string unsupportedTypeMessage)
			: base(instance)
		{
			this.inputActivity = inputActivity;
			this.unsupportedTypeMessage = unsupportedTypeMessage;
		}

		protected override void ValidateInstance(ValidationContext context)
		{
			base.ValidateInstance(context);

			string message = null;
			// Checks run from least to most specific, and only the first failure is reported: an
			// unset reference, then an unresolved activity, then a wrong activity type. The
			// unsupported-type message is formatted with the step's Name as {0}.
			if (inputActivity == null || inputActivity.ToId == Guid.Empty)
				message = Rs.CmValWebServiceOutputInputActivityNotConfigured;
			else if (inputActivity.Activity == null)
				message = Rs.CmValWebServiceNullInputActivity;
			else if (!(inputActivity.Activity is WebServiceListenerActivity))
				message = string.Format(unsupportedTypeMessage, Instance.Name);

			if (message != null)
				context.Errors.Add(new ValidationError(message, ValidationErrorLevel.Error, null, context.SourceFullPath, inputActivity));
		}
	}
}
