using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.UI
{
	/// <summary>
	/// A view to show, by name, with the controller it belongs to.
	/// </summary>
	public class UIViewContext
	{
		public UIViewContext(string name, IUIView view, Controller controller)
		{
			Name = name;
			View = view;
			Controller = controller;
		}

		public string Name { get; }

		public IUIView View { get; }

		public Controller Controller { get; }
	}
}
