using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Refers to a field of the form that holds the reference, by field id.
	/// </summary>
	[Serializable]
	public class FormFieldReference : WorkflowElementReference
	{
		public FormFieldReference()
		{
		}

		public FormFieldReference(Guid toId)
			: base(toId)
		{
		}

		public FormFieldReference(string toId)
			: base(toId)
		{
		}

		/// <summary>
		/// Null for an empty id or outside a form.
		/// </summary>
		[NonPersistable]
		public FormField Field
		{
			get
			{
				if (ToId == Guid.Empty)
					return null;
				for (WorkflowElement element = Parent; element != null; element = element.Parent)
				{
					var form = element as Form;
					if (form != null)
						return form.GetField(ToId);
				}
				return null;
			}
		}
	}
}
