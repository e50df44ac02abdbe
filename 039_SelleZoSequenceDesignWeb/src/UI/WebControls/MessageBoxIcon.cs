namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
	/// <summary>
	/// Specifies the icon to display on a <see cref="System.Windows.Forms.MessageBox"/>.
	/// </summary>
	public enum MessageBoxIcon
	{
		/// <summary>
		/// No icon is displayed.
		/// </summary>
		None = 0,
		/// <summary>
		/// The message box contains a symbol consisting of a red background with a white X.
		/// </summary>
		Error = 1,
		/// <summary>
		/// The message box contains a symbol consisting of an exclamation point in a triangle 
		/// with a yellow background.
		/// </summary>
		Exclamation = 2,
		/// <summary>
		/// The message box contains a symbol consisting of white X in a circle with a red 
		/// background.
		/// </summary>
		Hand = 3,
		/// <summary>
		/// The message box contains a symbol consisting of a lowercase letter i in a circle.
		/// </summary>
		Information = 4,
		/// <summary>
		/// The message box contains a symbol consisting of a question mark in a circle.
		/// </summary>
		Question = 5,
		/// <summary>
		/// The message box contains a symbol consisting of a shield and a red circle with an X.
		/// </summary>
		Security = 6,
		/// <summary>
		/// The message box contains a symbol consisting of a white X in a circle with a red 
		/// background.
		/// </summary>
		Stop = 7,
		/// <summary>
		/// The message box contains a symbol consisting of an exclamation point in a triangle 
		/// with a yellow background.
		/// </summary>
		Warning = 8
	};
}
