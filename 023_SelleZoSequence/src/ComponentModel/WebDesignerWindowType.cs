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
		View,
		/// <summary>A page shown in the designer's tool pane (the data source order-by and where wizards).</summary>
		Toolbox,
		/// <summary>A page opened in a browser window of its own (the v8 grid wizard).</summary>
		Browser
	}
}
