namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
	using SelleZo.Sequence.Messaging;

	/// <summary>
	/// A factory class for the editors of <see cref="UserRecipient"/> recipients.
	/// </summary>
	public class UserRecipientEditorFactory : ObsRecipientEditorFactory
	{
		/// <summary>
		/// Creates the <see cref="RecipientEditor"/> used to edict the <see cref="Recipient"/> of the <see cref="ObsRecipientEditorFactory"/> type.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RecipientEditor"/> should be editable or readonly.</param>
		protected override RecipientEditor CreateRecipientEditor(bool edit)
		{
			// User recipients get the user picker only in edit mode.
			if (edit)
			{
				return new UserRecipientEditor();
			}

			return new ReadonlyUserRecipientEditor();
		}
	}
}
