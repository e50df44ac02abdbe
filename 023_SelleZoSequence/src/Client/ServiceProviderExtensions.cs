using System;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client
{
	/// <summary>
	/// Typed access to the services of a controller container.
	/// </summary>
	public static class ServiceProviderExtensions
	{
		/// <summary>
		/// The service of type T, or null when the container has none.
		/// </summary>
		public static T GetService<T>(this IServiceProvider provider)
		{
			return (T)provider.GetService(typeof(T));
		}

		public static IDelegateCommand<T> CreateCommand<T>(this IServiceProvider provider, string name, Action<T> execute)
		{
			return new DelegateCommand<T>(name, execute);
		}

		/// <summary>
		/// The view the container's view factory makes for the name; it throws when the view is not
		/// a TView.
		/// </summary>
		public static TView CreateView<TView>(this IServiceProvider provider, string viewName) where TView : IUIView
		{
			return (TView)provider.GetService<IUIViewFactory>().CreateView(viewName);
		}
	}
}
