namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
	/// <summary>
	/// Specifies the default button on a System.Windows.Forms.MessageBox.
	/// </summary>
	public enum MessageBoxDefaultButton
	{
		/// <summary>
		/// The first button on the message box is the default button.
		/// </summary>
		Button1,
		/// <summary>
		/// The second button on the message box is the default button.
		/// </summary>
		Button2,
		/// <summary>
		/// The third button on the message box is the default button.
		/// </summary>
		Button3,
	}
}
