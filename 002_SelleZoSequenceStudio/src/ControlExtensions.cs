namespace SelleZo.Sequence.Studio
{
	using System.Web.UI;

	/// <summary>
	/// The Studio's typed control lookup (the callers' parent.FindControl&lt;T&gt;(id)): the control of that ID in the
	/// parent's naming container, or null when there is none or it is of another type.
	/// </summary>
	public static class ControlExtensions
	{
		public static T FindControl<T>(this Control parent, string id) where T : Control
		{
			return parent.FindControl(id) as T;
		}
	}
}
