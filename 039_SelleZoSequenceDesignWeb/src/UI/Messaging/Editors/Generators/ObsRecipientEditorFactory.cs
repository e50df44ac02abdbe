namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
	using SelleZo.Sequence.Messaging;

	/// <summary>
	/// A factory for <see cref="Recipient"/>'s editing <see cref="RecipientControls"/>.
	/// </summary>
	public abstract class ObsRecipientEditorFactory : RecipientEditorFactory
	{
		/// <summary>
		/// Creates <see cref="RoleEditor"/> to edit the <see cref="Recipient"/> of the <see cref="RecipientEditorFactory"/>.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RoleEditor"/> should be editable or readonly.</param>
		protected override RoleEditor CreateRoleEditor(bool edit)
		{
			// Subclasses supply only the recipient editor; role and hierarchy editors follow the
			// edit flag here.
			if (edit)
			{
				return new ComboBoxRoleEditor();
			}

			return new ReadonlyRoleEditor();
		}

		/// <summary>
		/// Creates <see cref="HierarchyEditor"/> to edit the <see cref="Recipient"/> of the <see cref="RecipientEditorFactory"/>.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="HierarchyEditor"/> should be editable or readonly.</param>
		protected override HierarchyEditor CreateHierarchyEditor(bool edit)
		{
			if (edit)
			{
				return new ComboBoxHierarchyEditor();
			}

			return new ReadonlyHierarchyEditor();
		}
	}
}
