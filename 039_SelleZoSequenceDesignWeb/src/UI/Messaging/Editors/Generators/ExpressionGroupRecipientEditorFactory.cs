namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
	using SelleZo.Sequence.Messaging;

	/// <summary>
	/// A factory class for the editors of <see cref="ExpressionGroupRecipient"/> recipients.
	/// </summary>
	public class ExpressionGroupRecipientEditorFactory : ObsRecipientEditorFactory
	{
		/// <summary>
		/// Creates the <see cref="RecipientEditor"/> used to edict the <see cref="Recipient"/> of the <see cref="ObsRecipientEditorFactory"/> type.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RecipientEditor"/> should be editable or readonly.</param>
		protected override RecipientEditor CreateRecipientEditor(bool edit)
		{
			// Expression group recipients reuse the role and hierarchy editors from the base
			// factory.
			if (edit)
			{
				return new ExpressionGroupRecipientEditor();
			}

			return new ReadonlyExpressionGroupRecipientEditor();
		}
	}
}
