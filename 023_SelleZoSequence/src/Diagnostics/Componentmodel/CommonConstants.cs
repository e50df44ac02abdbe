namespace SelleZo.Sequence.Diagnostics.Componentmodel
{
	/// <summary>
	/// The constants of the component model diagnostics area, the type argument of its
	/// <see cref="Manager{TConstants}"/>; no member is used.
	/// </summary>
	internal sealed class CommonConstants
	{
	}
}
