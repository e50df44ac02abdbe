using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Validates a form field as any workflow element: its members and extensions.
	/// </summary>
	public sealed class FormFieldValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			Guard.ArgumentNotNull("instance", instance);
			return new WorkflowElementValidator((FormField)instance);
		}
	}
}
