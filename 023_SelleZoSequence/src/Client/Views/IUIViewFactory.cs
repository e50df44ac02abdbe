namespace SelleZo.Sequence.Client.Views
{
	/// <summary>
	/// The container's service that makes a view by its name ("AspFormView", "NotificationView"...).
	/// </summary>
	public interface IUIViewFactory
	{
		IUIView CreateView(string viewName);

		/// <summary>
		/// The type of the view CreateView makes for the name (its dialog options sit on it).
		/// </summary>
		System.Type GetViewType(string viewName);
	}
}
