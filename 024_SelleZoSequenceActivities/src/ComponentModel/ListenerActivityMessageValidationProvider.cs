using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Validates the message of a listener activity only while it is enabled: a listener that sends
	/// no message has nothing to check there.
	/// </summary>
	internal sealed class ListenerActivityMessageValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			return new ListenerActivityMessageValidator((ListenerActivityMessage)instance);
		}

		private sealed class ListenerActivityMessageValidator : WorkflowElementValidator
		{
			private readonly ListenerActivityMessage message;

			internal ListenerActivityMessageValidator(ListenerActivityMessage message)
				: base(message)
			{
				this.message = message;
			}

			protected override void ValidateInstance(ValidationContext context)
			{
				if (message.Enabled)
				{
					base.ValidateInstance(context);
				}
			}
		}
	}
}
