namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Unspecified is the default value, 0.
	/// </summary>
	public enum WebDesignerWindowType
	{
		Unspecified,
		DesignerWindow,
		WizardWindow,
		/// <summary>The view an item's designer shows to edit the item (a credential's editor).</summary>
		View
	}
}
