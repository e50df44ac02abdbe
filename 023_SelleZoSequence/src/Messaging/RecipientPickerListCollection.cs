/*
 * Typed collection of recipient picker lists owned by a RecipientPickerDefinition; the private
 * constructor restores it during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Messaging
{
	[Serializable]
	public class RecipientPickerListCollection : WorkflowElementCollection<RecipientPickerList>
	{
		#region Constructors

		public RecipientPickerListCollection(string qualifiedName, RecipientPickerDefinition owner)
			: base(qualifiedName, owner)
		{ }

		RecipientPickerListCollection(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }

		#endregion
	}
}
