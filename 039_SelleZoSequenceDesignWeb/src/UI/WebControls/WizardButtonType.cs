using System.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
	/// <summary>
	/// Provides an enumeration of the <see cref="System.Windows.Forms.Wizard"/> button types.
	/// </summary>
	public enum WizardButtonType
	{
		/// <summary>
		/// Values after Custom are implicit, so inserting a member shifts every later value.
		/// </summary>
		Custom = 0,
		Cancel,
		[Description("OK")] 
		Ok,
		Finish,
		Next,
		Back,
		MoveTo,
		Add,
		Update,
		Remove,
		Preview,
		Validate,
		New
	}
}
