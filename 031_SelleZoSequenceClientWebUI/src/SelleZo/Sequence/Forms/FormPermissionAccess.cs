namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// What the user may do with a form; the values are those of the activity permission the
	/// form's activity instance grants, and the form's script reads them as its permission code
	/// (below Write the form cannot be saved).
	/// </summary>
	public enum FormPermissionAccess
	{
		None = 0,
		Read = 1,
		Write = 2,
		FullControl = 3
	}
}
