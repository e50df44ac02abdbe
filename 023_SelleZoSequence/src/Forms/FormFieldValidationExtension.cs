/*
 * Base for validation rules tied to one form field type: Validate decides, and Message explains a
 * failure.
 */
using System;

namespace SelleZo.Sequence.Forms
{
	public abstract class FormFieldValidationExtension : IFormFieldValidationRule
	{
		public abstract Type FormFieldType { get; }

		public abstract string Message { get; }

		public abstract bool Validate(object fieldInstance);
	}
}
