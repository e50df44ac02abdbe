using System;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// A validation rule that a field value of a form instance failed.
	/// </summary>
	[Serializable]
	public sealed class FormInstanceValidationError
	{
		public FormInstanceValidationError(InputFieldInstance fieldInstance, FormFieldValidationRule rule)
		{
			FieldInstance = fieldInstance;
			Rule = rule;
		}

		public InputFieldInstance FieldInstance { get; }

		public FormFieldValidationRule Rule { get; }

		public string ErrorText => Rule.Message;
	}
}
