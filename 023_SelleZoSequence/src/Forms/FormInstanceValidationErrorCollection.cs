/*
 * A serializable list of form instance validation errors, with nothing added.
 */
using System;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Forms
{
	[Serializable]
	public sealed class FormInstanceValidationErrorCollection : Collection<FormInstanceValidationError>
	{
	}
}
