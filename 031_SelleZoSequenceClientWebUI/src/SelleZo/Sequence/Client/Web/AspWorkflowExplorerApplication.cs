using System;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.UI;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Client.Web
{
	/// <summary>
	/// The explorer of a web page: it opens what a request names (its workflow instance in the
	/// root controller, and the activity or message instance in the active controller), gives the
	/// views of the root view's bars their models, and shows views in the "Content" region. Its
	/// state (what is open and which view shows) goes into the page's control state, so a
	/// postback shows the same again.
	/// </summary>
	public partial class AspWorkflowExplorerApplication : IWorkflowExplorer, INavigationService, IWorkflowExplorerConfiguration
	{
		private const string ContentRegionName = "Content";

		private readonly ServiceContainer services = new ServiceContainer();
		private readonly WorkflowController rootController;
		private IWorkflowExplorerUIView rootView;
		private Controller activeController;
		private UIViewContext activeView;

		protected AspWorkflowExplorerApplication(string configName)
		{
			ConfigName = configName;

			services.AddService(typeof(IWorkflowExplorer), this);
			services.AddService(typeof(INavigationService), this);
			services.AddService(typeof(IWorkflowExplorerConfiguration), this);
			services.AddService(typeof(IUIViewFactory), new AspUIViewFactory());
			services.AddService(typeof(IDelegateCommandFactory), new DelegateCommandFactory());
			services.AddService(typeof(IGlobalResourceProvider), AspGlobalResourceProvider.Instance);

			rootController = new WorkflowController(this);
			services.AddService(typeof(WorkflowController), rootController);
			services.AddService(typeof(RootWorkflowController), rootController);
			activeController = rootController;
		}

		/// <summary>
		/// The "Dialog" configuration shows its views in a dialog window's root view; any other
		/// shows the full explorer.
		/// </summary>
		public static AspWorkflowExplorerApplication CreateApplication(string configName)
		{
			return new AspWorkflowExplorerApplication(configName);
		}

		public string ConfigName { get; }

		string IWorkflowExplorerConfiguration.Name
		{
			get { return ConfigName; }
		}

		public WorkflowExplorerDisplayMode DisplayMode { get; set; }

		public WorkflowController RootController
		{
			get { return rootController; }
		}

		public IWorkflowExplorerUIView RootView
		{
			get
			{
				if (rootView == null)
				{
					string viewName = string.Equals(ConfigName, "Dialog", StringComparison.OrdinalIgnoreCase) ? "WorkflowExplorerDialogView" : "WorkflowExplorerView";
					rootView = this.CreateView<IWorkflowExplorerUIView>(viewName);
					new WorkflowExplorerViewModel(rootView, this);
				}
				return rootView;
			}
		}

		public Controller ActiveController
		{
			get { return activeController; }
		}

		public UIViewContext ActiveView
		{
			get { return activeView; }
		}

		public bool InRestoringApplicationState { get; private set; }

		public event EventHandler ActiveControllerChanged;

		public object GetService(Type serviceType)
		{
			return services.GetService(serviceType);
		}

		/// <summary>
		/// Opens the request and shows the active controller's default view (the diagram in
		/// diagram mode; the properties of what is open when the controller has no default view).
		/// </summary>
		public void ProcessRequest(IWorkflowRequest request)
		{
			Open(request);

			if (DisplayMode == WorkflowExplorerDisplayMode.Diagram)
			{
				ShowView("WorkflowDiagramView");
				return;
			}

			IDelegateCommand<bool> command = activeController.DefaultViewCommand;
			if (command != null && command.CanExecute(false))
			{
				command.Execute(false);
			}
			else if (rootController.WorkflowInstance != null)
			{
				ShowView(activeController is ActivityController ? "ActivityPropertiesView" : "WorkflowPropertiesView");
			}
		}

		public void ProcessView(string viewName, IWorkflowRequest request)
		{
			Open(request);
			ShowView(viewName);
		}

		/// <summary>
		/// Shows the view in the "Content" region (a view that comes without a model gets the one
		/// this application gives it); without such a region it is only remembered as the active
		/// view.
		/// </summary>
		public void Navigate(UIViewContext context)
		{
			if (context.View.DataContext == null)
			{
				CreateViewModel(context.View);
			}
			activeView = context;
			IRegion region = RootView.RegionManager[ContentRegionName];
			if (region != null)
			{
				region.Add(context.View);
			}
		}

		/// <summary>
		/// The view the active controller offers under the name (shown by its command), or else
		/// the named view with the model this application gives it.
		/// </summary>
		public void ShowView(string viewName)
		{
			UIViewDescriptor descriptor = activeController.GetView(viewName);
			if (descriptor != null && descriptor.ViewCommand != null)
			{
				if (descriptor.ViewCommand.CanExecute(false))
				{
					descriptor.ViewCommand.Execute(false);
				}
				return;
			}

			Navigate(new UIViewContext(viewName, this.CreateView<IUIView>(viewName), activeController));
		}

		/// <summary>
		/// The display mode, the open workflow, activity and message instance ids, and the name
		/// of the active view.
		/// </summary>
		public object[] SaveApplicationState()
		{
			var activityController = activeController as ActivityController;
			var messageController = activeController as MessageController;

			return new object[]
			{
				(int)DisplayMode,
				rootController.WorkflowInstance == null ? 0L : rootController.WorkflowInstance.Id,
				activityController == null ? 0L : activityController.ActivityInstance.Id,
				messageController == null ? 0L : messageController.MessageInstanceId,
				activeView == null ? null : activeView.Name
			};
		}

		/// <summary>
		/// Opens again what the saved state names and shows its view; the views keep what the
		/// postback carries for them.
		/// </summary>
		public void RestoreApplicationState(object[] state, NameValueCollection requestValues)
		{
			InRestoringApplicationState = true;
			try
			{
				DisplayMode = (WorkflowExplorerDisplayMode)(int)state[0];
				Open(new StateRequest((long)state[1], (long)state[2], (long)state[3], requestValues));

				var viewName = (string)state[4];
				if (viewName != null)
				{
					ShowView(viewName);
				}
			}
			finally
			{
				InRestoringApplicationState = false;
			}
		}

		private void Open(IWorkflowRequest request)
		{
			if (!rootController.Load(request))
				return;

			if (DisplayMode == WorkflowExplorerDisplayMode.Normal)
			{
				DisplayMode = WorkflowExplorerDisplayMode.WorkflowInstance;
			}

			SetActiveController(CreateController(request));
			BindRootViewModels();
		}

		private Controller CreateController(IWorkflowRequest request)
		{
			if (request.MessageInstanceId > 0)
			{
				return CreateMessageController(WorkflowRuntime.Engine.GetService<IMessagingService>().GetMessageInstance(request.MessageInstanceId));
			}
			if (request.ActivityInstanceId > 0)
			{
				return CreateActivityController(WorkflowRuntime.Engine.GetService<IWorkflowExecutionService>().GetActivityInstance(request.ActivityInstanceId));
			}
			return rootController;
		}

		/// <summary>
		/// Makes the controller the active one; the tool bar and the tabs show what it offers.
		/// </summary>
		private void SetActiveController(Controller controller)
		{
			activeController = controller;
			controller.Activate();
			BindCommandViewModels();
			ActiveControllerChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// A request made of saved ids.
		/// </summary>
		private sealed class StateRequest : IWorkflowRequest
		{
			internal StateRequest(long workflowInstanceId, long activityInstanceId, long messageInstanceId, NameValueCollection rawValues)
			{
				WorkflowInstanceId = workflowInstanceId;
				ActivityInstanceId = activityInstanceId;
				MessageInstanceId = messageInstanceId;
				RawValues = rawValues;
			}

			public Guid WorkflowId
			{
				get { return Guid.Empty; }
			}

			public long WorkflowInstanceId { get; }

			public long ActivityInstanceId { get; }

			public long MessageInstanceId { get; }

			public NameValueCollection RawValues { get; }
		}
	}
}
