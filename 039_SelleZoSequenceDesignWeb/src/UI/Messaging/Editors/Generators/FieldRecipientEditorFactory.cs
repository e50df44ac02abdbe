namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
	using SelleZo.Sequence.Messaging;

	/// <summary>
	/// A factory class for the editors of <see cref="FieldRecipient"/> recipients.
	/// </summary>
	public class FieldRecipientEditorFactory : ReadonlyRecipientEditorFactory
	{
		/// <summary>
		/// Creates the <see cref="RecipientEditor"/> used to edict the <see cref="Recipient"/> of the <see cref="FieldRecipientEditorFactory"/> type.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RecipientEditor"/> should be editable or readonly.</param>
		protected override RecipientEditor CreateRecipientEditor(bool edit)
		{
			// The same editor is returned whether edit is true or false.
			return new FieldRecipientEditor();
		}
	}
}
