namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
	using System;
	using System.Linq;

	using SelleZo.Sequence.Messaging;
	using SelleZo.Sequence.ComponentModel;
	using RecipientEditorAttribute = SelleZo.Sequence.Messaging.RecipientEditorAttribute;
	using SelleZo.Sequence.Utility;

	/// <summary>
	/// A provider for a <see cref="RecipientControls"/>, according to the <see cref="Recipient"/> <see cref="Type"/> <see cref="CustomAttribute"/>.
	/// </summary>
	public static class RecipientEditorGenerator
	{
		/// <summary>
		/// Creates a <see cref="RecipientControls"/> to editor the supplied <paramref name="recipient"/>, accoridng to its <see cref="Type"/> <see cref="CustomAttribute"/>.
		/// </summary>
		/// <param name="recipient">The <see cref="Recipient"/> to edit by the created editor.</param>
		/// <param name="edit">True to edit, false for readonly.</param>
		/// <returns>The created <see cref="RecipientControls"/>.</returns>
		public static RecipientControls Create(Recipient recipient, bool edit)
		{
			RecipientControls factory = null;
			// Only an attribute declared directly on the recipient's own type is used; inherited
			// attributes are ignored.
			var attr = recipient.GetType().GetCustomAttributes(typeof(RecipientEditorAttribute), false).FirstOrDefault() as RecipientEditorAttribute;

			if (attr != null)
			{
				// Type.GetType needs an assembly-qualified name for types outside this assembly,
				// otherwise it returns null.
				var type = Type.GetType(attr.TypeName);
				if (type != null)
				{
					var factoryInst = (IRecipientEditorFactory)Activator.CreateInstance(type);
					if (factoryInst != null)
					{
						factory = factoryInst.Create(edit);
					}
				}
			}

			// Null is returned when the type has no attribute or the named type cannot be loaded.
			return factory;
		}
	}
}
