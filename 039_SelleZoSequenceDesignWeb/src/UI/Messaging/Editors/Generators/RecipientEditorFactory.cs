namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
	using SelleZo.Sequence.Messaging;

	/// <summary>
	/// A factory for <see cref="Recipient"/>'s editing <see cref="RecipientControls"/>.
	/// </summary>
	public abstract class RecipientEditorFactory : IRecipientEditorFactory
	{
		/// <summary>
		/// Creates the <see cref="RecipientEditor"/> used to edit the <see cref="Recipient"/>.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RecipientEditor"/> should be editable or readonly.</param>
		protected abstract RecipientEditor CreateRecipientEditor(bool edit);

		/// <summary>
		/// Creates the <see cref="RoleEditor"/> used to edit the <see cref="Recipient"/>.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RoleEditor"/> should be editable or readonly.</param>
		protected abstract RoleEditor CreateRoleEditor(bool edit);

		/// <summary>
		/// Creates the <see cref="HierarchyEditor"/> used to edit the <see cref="Recipient"/>.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="HierarchyEditor"/> should be editable or readonly.</param>
		protected abstract HierarchyEditor CreateHierarchyEditor(bool edit);

		/// <summary>
		/// Creates a <see cref="RecipientControls"/> to edit the <see cref="Recipient"/>.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RecipientControls"/> are editable or readonly.</param>
		public RecipientControls Create(bool edit)
		{
			// All three editors are created with the same edit flag, in recipient, role, hierarchy
			// order.
			return new RecipientControls(CreateRecipientEditor(edit), CreateRoleEditor(edit), CreateHierarchyEditor(edit));
		}
	}
}
