namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
	using SelleZo.Sequence.Messaging;

	/// <summary>
	/// A factory class for the editors of SQL function recipients.
	/// </summary>
	public class SqlFunctionRecipientEditorFactory : ReadonlyRecipientEditorFactory
	{
		/// <summary>
		/// Creates the <see cref="RecipientEditor"/> used to edict the <see cref="Recipient"/> of the <see cref="SqlFunctionRecipientEditorFactory"/> type.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RecipientEditor"/> should be editable or readonly.</param>
		protected override RecipientEditor CreateRecipientEditor(bool edit)
		{
			// The same editor is returned whatever the edit flag is.
			return new SqlFunctionRecipientEditor();
		}
	}
}
