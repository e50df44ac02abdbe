namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
	using SelleZo.Sequence.Messaging;

	/// <summary>
	/// A factory for <see cref="Recipient"/>'s readonly <see cref="RecipientControls"/>.
	/// </summary>
	public abstract class ReadonlyRecipientEditorFactory : RecipientEditorFactory
	{
		/// <summary>
		/// Creates a readonly <see cref="RoleEditor"/> for the <see cref="Recipient"/> of the <see cref="RecipientEditorFactory"/>.
		/// </summary>
		/// <param name="edit">Not used, the created <see cref="RoleEditor"/> is always readonly.</param>
		protected override RoleEditor CreateRoleEditor(bool edit)
		{
			// Role and hierarchy editors stay readonly even when edit is true.
			return new ReadonlyRoleEditor();
		}

		/// <summary>
		/// Creates a readonly <see cref="HierarchyEditor"/> for the <see cref="Recipient"/> of the <see cref="RecipientEditorFactory"/>.
		/// </summary>
		/// <param name="edit">Not used, the created <see cref="HierarchyEditor"/> is always readonly.</param>
		protected override HierarchyEditor CreateHierarchyEditor(bool edit)
		{
			return new ReadonlyHierarchyEditor();
		}
	}
}
