namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Unspecified is the default value, 0.
	/// </summary>
	public enum WebDesignerWindowType
	{
		Unspecified,
		DesignerWindow,
		WizardWindow
	}
}
