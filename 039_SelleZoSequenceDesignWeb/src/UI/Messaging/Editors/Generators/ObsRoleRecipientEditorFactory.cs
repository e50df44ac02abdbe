namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
	using SelleZo.Sequence.Messaging;

	/// <summary>
	/// A factory for <see cref="ObsRoleRecipient"/>'s editing <see cref="RecipientControls"/>.
	/// </summary>
	public class ObsRoleRecipientEditorFactory : IRecipientEditorFactory
	{
		/// <summary>
		/// Creates a <see cref="RecipientControls"/> to edit the <see cref="ObsRoleRecipient"/>.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RecipientControls"/> are editable or readonly.</param>
		public RecipientControls Create(bool edit)
		{
			// This builds the same three-editor set as RecipientEditorFactory but does not derive
			// from it.
			return new RecipientControls(CreateRecipientEditor(edit), CreateRoleEditor(edit), CreateHierarchyEditor(edit));
		}

		/// <summary>
		/// Creates the <see cref="RecipientEditor"/> used to edit the <see cref="ObsRoleRecipient"/>.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RecipientEditor"/> should be editable or readonly.</param>
		private RecipientEditor CreateRecipientEditor(bool edit)
		{
			// Editable mode gives the combo box role picker, otherwise the readonly view.
			if (edit)
			{
				return new ObsRoleRecipientEditor();
			}

			return new ReadonlyObsRoleRecipientEditor();
		}

		/// <summary>
		/// Creates the <see cref="RoleEditor"/> used to edit the <see cref="ObsRoleRecipient"/>.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="RoleEditor"/> should be editable or readonly.</param>
		private RoleEditor CreateRoleEditor(bool edit)
		{
			// Role and hierarchy editors follow the same edit flag as the recipient editor.
			if (edit)
			{
				return new ComboBoxRoleEditor();
			}

			return new ReadonlyRoleEditor();
		}

		/// <summary>
		/// Creates the <see cref="HierarchyEditor"/> used to edit the <see cref="ObsRoleRecipient"/>.
		/// </summary>
		/// <param name="edit">Indicates whether or not the created <see cref="HierarchyEditor"/> should be editable or readonly.</param>
		private HierarchyEditor CreateHierarchyEditor(bool edit)
		{
			if (edit)
			{
				return new ComboBoxHierarchyEditor();
			}

			return new ReadonlyHierarchyEditor();
		}
	}
}
