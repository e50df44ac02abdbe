using System;
using System.Collections.Generic;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.UI;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.Controllers
{
	/// <summary>
	/// Serves the views and commands of one model (an activity instance, a task...). Views and
	/// commands it does not know come from its child controllers: those the factory bindings
	/// added for the same model (the form controller of a form activity...), first match wins.
	/// </summary>
	public abstract class Controller
	{
		private readonly List<Controller> controllers = new List<Controller>();
		private bool activated;

		protected Controller(IServiceProvider container)
		{
			Container = container;
		}

		public IServiceProvider Container { get; }

		public IList<Controller> Controllers
		{
			get { return controllers; }
		}

		/// <summary>
		/// The command of the view shown when the model is opened; null when there is none.
		/// </summary>
		public virtual IDelegateCommand<bool> DefaultViewCommand
		{
			get
			{
				foreach (Controller controller in controllers)
				{
					IDelegateCommand<bool> command = controller.DefaultViewCommand;
					if (command != null)
						return command;
				}
				return null;
			}
		}

		public virtual void Activate()
		{
			activated = true;
		}

		/// <summary>
		/// Activates the controller on first use.
		/// </summary>
		protected void EnsureActivated()
		{
			if (!activated)
				Activate();
		}

		public virtual UIViewDescriptor GetView(string viewName)
		{
			foreach (Controller controller in controllers)
			{
				UIViewDescriptor view = controller.GetView(viewName);
				if (view != null)
					return view;
			}
			return null;
		}

		public virtual IDelegateCommand GetCommand(string commandName)
		{
			foreach (Controller controller in controllers)
			{
				IDelegateCommand command = controller.GetCommand(commandName);
				if (command != null)
					return command;
			}
			return null;
		}

		/// <summary>
		/// Shows the notice in the container's "NotificationView".
		/// </summary>
		public void ShowNotificationView(IServiceProvider container, NotificationData data)
		{
			IUIView view = container.CreateView<IUIView>("NotificationView");
			view.DataContext = data;
			container.GetService<INavigationService>().Navigate(new UIViewContext("NotificationView", view, this));
		}
	}
}
