namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
	using SelleZo.Sequence.Messaging;

	/// <summary>
	/// A factory class for the editors of <see cref="ExpressionUserRecipient"/> recipients.
	/// </summary>
	public class ExpressionUserRecipientEditorFactory : ObsRecipientEditorFactory
	{
		/// <summary>
		/// Creates the <see cref="RecipientEditor"/> used to edict the <see cref="Recipient"/> of the <see cref="ObsRecipientEditorFactory"/> type.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RecipientEditor"/> should be editable or readonly.</param>
		protected override RecipientEditor CreateRecipientEditor(bool edit)
		{
			// Expression user recipients reuse the role and hierarchy editors from the base
			// factory.
			if (edit)
			{
				return new ExpressionUserRecipientEditor();
			}

			return new ReadonlyExpressionUserRecipientEditor();
		}
	}
}
