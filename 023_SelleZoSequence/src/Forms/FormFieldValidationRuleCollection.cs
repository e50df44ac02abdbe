using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// The validation rules of an input field, checked in order.
	/// </summary>
	[Serializable]
	public sealed class FormFieldValidationRuleCollection : WorkflowElementCollection<FormFieldValidationRule>
	{
		public FormFieldValidationRuleCollection(string qualifiedName, InputField owner)
			: base(qualifiedName, owner)
		{
		}

		private FormFieldValidationRuleCollection(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
