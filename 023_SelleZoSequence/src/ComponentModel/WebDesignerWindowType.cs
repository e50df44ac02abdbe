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
		/// <summary>The names the data model, form and UX designers give the same windows: a designer
		/// window (Design, Window) and a wizard or modal dialog (Wizard, Modal, DialogWindow).</summary>
		Design = DesignerWindow,
		Window = DesignerWindow,
		Wizard = WizardWindow,
		Modal = WizardWindow,
		DialogWindow = WizardWindow,
		/// <summary>The data streams designer's (035) names: the owner's definition window (OwnerDefinition), the
		/// owner's wizard and a dialog (OwnerWizard, Dialog), and the editor view of an item (Editor).</summary>
		OwnerDefinition = DesignerWindow,
		OwnerWizard = WizardWindow,
		Dialog = WizardWindow,
		Editor = View
	}
}
