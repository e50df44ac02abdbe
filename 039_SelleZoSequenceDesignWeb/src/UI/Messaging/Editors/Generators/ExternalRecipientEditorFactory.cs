namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
	using SelleZo.Sequence.Messaging;
	using SelleZo.Sequence.Design.Web.UI.Messaging.Editors;

	/// <summary>
	/// A factory class for the editors of <see cref="ExternalRecipient"/> recipients.
	/// </summary>
	public class ExternalRecipientEditorFactory : RecipientEditorFactory
	{
		/// <summary>
		/// Creates the <see cref="RecipientEditor"/> used to edict the <see cref="Recipient"/> of the <see cref="ExternalRecipientEditorFactory"/> type.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RecipientEditor"/> should be editable or readonly.</param>
		protected override RecipientEditor CreateRecipientEditor(bool edit)
		{
			if (edit)
			{
				return new ExternalRecipientEditor();
			}

			return new ReadonlyExternalRecipientEditor();
		}

		/// <summary>
		/// External recipients cannot have roles.
		/// </summary>
		/// <param name="edit">Not used.</param>
		/// <returns>Always null.</returns>
		protected override RoleEditor CreateRoleEditor(bool edit)
		{
			// A null role editor means the recipient controls show no role editing for external
			// recipients.
			return null;
		}

		/// <summary>
		/// External recipients cannot have hierarchies.
		/// </summary>
		/// <param name="edit">Not used.</param>
		/// <returns>Always null.</returns>
		protected override HierarchyEditor CreateHierarchyEditor(bool edit)
		{
			return null;
		}
	}
}
