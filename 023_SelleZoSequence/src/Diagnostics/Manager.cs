namespace SelleZo.Sequence.Diagnostics
{
	/// <summary>
	/// Diagnostics manager of a component area; the component model files name it in a using
	/// alias (Manager&lt;Componentmodel.CommonConstants&gt;) but call no member of it.
	/// </summary>
	internal static class Manager<TConstants> where TConstants : class
	{
	}
}
