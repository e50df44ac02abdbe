/*
 * Typed collection of Recipient owned by a RecipientPickerList. The public constructor binds it to
 * its qualified name and owner.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Messaging {
	[Serializable]
	public class PredefinedRecipientCollection : WorkflowElementCollection<Recipient> {
		#region Constructor(s)

		/// <summary>
		/// Initializes a new instance of <see cref="PredefinedRecipientCollection"/>.
		/// </summary>
		/// <param name="qualifiedName"></param>
		/// <param name="owner"></param>
		public PredefinedRecipientCollection(string qualifiedName, RecipientPickerList owner)
			: base(qualifiedName, owner) {
		}

		#endregion

		#region ISerializable Members

		/// <summary>
		/// This signature is the one that ISerializable deserialization calls. It passes everything
		/// to the base collection, which holds all the state.
		/// </summary>
		private PredefinedRecipientCollection(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion
	}
}
