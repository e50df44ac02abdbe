using System;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.UI;
using SelleZo.Sequence.Client.UI.Commands;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.UI.Commands;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.UI.Commands;

namespace SelleZo.Sequence.Client.Web
{
	/// <summary>
	/// The controllers this application opens: the one the activity names by its
	/// ComponentController attribute for an IControllerFactoryBuilder (a plain activity or
	/// message controller when it names none), each with the explorer's own views and commands
	/// as its last child; and the tool bar and tabs of the active controller.
	/// </summary>
	public partial class AspWorkflowExplorerApplication
	{
		internal const string RollbackCommandName = "sysRollbackCommand";
		private const string ToolBarId = "WorkflowExplorerToolBar";

		private ClientCommandManagerProvider commandManagerProvider;

		internal ActivityController CreateActivityController(ActivityInstance activityInstance)
		{
			return (ActivityController)CreateController(activityInstance, typeof(ActivityInstance), activityInstance.Activity.GetType(),
				() => new ActivityController(activityInstance, this));
		}

		private Controller CreateMessageController(MessageInstance messageInstance)
		{
			ActivityInstance activityInstance = messageInstance.ActivityInstance;
			if (activityInstance == null)
				return new MessageController(messageInstance, this);

			return CreateController(messageInstance, messageInstance is TaskInstance ? typeof(TaskInstance) : typeof(MessageInstance), activityInstance.Activity.GetType(),
				() => new MessageController(messageInstance, this));
		}

		/// <summary>
		/// The controller of the first builder the model's builder type names that builds for the
		/// model type; a builder named without its assembly is looked for in the loaded ones.
		/// </summary>
		private Controller CreateController(object model, Type modelType, Type modelBuilderType, Func<Controller> defaultController)
		{
			Controller controller = null;
			var context = new ControllerFactoryBuilderContext(modelType, modelBuilderType);
			foreach (ComponentControllerAttribute attribute in modelBuilderType.GetCustomAttributes(typeof(ComponentControllerAttribute), true))
			{
				if (attribute.BaseTypeName != typeof(IControllerFactoryBuilder).FullName && attribute.BaseTypeName != typeof(IControllerFactoryBuilder).AssemblyQualifiedName)
					continue;

				Type builderType = Type.GetType(attribute.TypeName, false)
					?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(attribute.TypeName, false)).FirstOrDefault(t => t != null);
				var builder = builderType == null ? null : (IControllerFactoryBuilder)Activator.CreateInstance(builderType, true);
				if (builder != null && builder.CanBuildControllerFactory(context))
				{
					controller = builder.BuildControllerFactory(context).CreateController(model, this);
					break;
				}
			}

			controller = controller ?? defaultController();
			controller.Controllers.Add(new ExplorerController(this, model));
			return controller;
		}

		/// <summary>
		/// Opens the activity instance in its controller with its default view (its properties
		/// when it has none); id 0 opens the workflow instance's properties.
		/// </summary>
		private void OpenActivityInstance(long id)
		{
			if (id == 0)
			{
				SetActiveController(rootController);
				ShowView("WorkflowPropertiesView");
				return;
			}

			ActivityController controller = CreateActivityController(rootController.WorkflowInstance.GetActivityInstance(id));
			SetActiveController(controller);
			IDelegateCommand<bool> command = controller.DefaultViewCommand;
			if (command != null && command.CanExecute(false))
				command.Execute(false);
			else
				ShowView("ActivityPropertiesView");
		}

		/// <summary>
		/// Gives the tool bar and the tabs of the root view new models for the active controller.
		/// </summary>
		private void BindCommandViewModels()
		{
			var regions = RootView.RegionManager as RegionManager;
			if (regions == null)
				return;

			foreach (IUIView view in regions.Views.Where(v => v is IToolBarUIView || v is ITabsUIView).ToList())
			{
				CreateRootViewModel(view);
			}
		}

		/// <summary>
		/// The command set's tool bar built for the active controller: a dialog shows when the
		/// controller offers its view, an invoked command when the controller gives it. The
		/// model's Command runs the controller's command the view names.
		/// </summary>
		private void CreateToolBarViewModel(IToolBarUIView view)
		{
			var model = new ToolBarViewModel(view);
			if (rootController.WorkflowInstance != null)
			{
				if (commandManagerProvider == null)
					commandManagerProvider = new ClientCommandManagerProvider(this);

				ToolBar toolBar = commandManagerProvider.DefaultCommandManager.GetToolBar(ToolBarId, new ClientCommandContextState(this, this));
				if (toolBar != null)
				{
					foreach (var item in toolBar.Items.Where(i => i.Command is InvokeCommand && activeController.GetCommand(i.Command.Id) == null).ToList())
					{
						toolBar.Items.Remove(item);
					}
				}
				model.ToolBar = toolBar;
			}
			model.Command = this.GetService<IDelegateCommandFactory>().CreateCommand(p =>
			{
				IDelegateCommand command = activeController.GetCommand(model.CommandId);
				if (command != null && command.CanExecute(null))
					command.Execute(null);
			}, null);
		}

		/// <summary>
		/// The tabs of an activity that shows others beside itself: its own (selected), then the
		/// latest instance of each other activity; choosing one opens that instance.
		/// </summary>
		private void CreateTabsViewModel(ITabsUIView view)
		{
			var model = new TabsViewModel(view);
			var activityController = activeController as ActivityController;
			if (activityController != null)
			{
				ActivityInstance current = activityController.ActivityInstance;
				foreach (ActivityReference tab in activityController.TabsProvider.GetTabs())
				{
					if (model.Tabs.Count == 0)
						model.Tabs.Add(new TabData { LocalizedName = current.Activity.Name, Tag = current.Id.ToString(CultureInfo.InvariantCulture), Selected = true });

					ActivityInstance instance = tab.Activity == null ? null : current.WorkflowInstance.ActivityInstances.Where(a => a.Activity.Id == tab.Activity.Id).OrderByDescending(a => a.Id).FirstOrDefault();
					if (instance != null && instance.Id != current.Id)
						model.Tabs.Add(new TabData { LocalizedName = instance.Activity.Name, Tag = instance.Id.ToString(CultureInfo.InvariantCulture) });
				}
			}
			model.NavigateToContentCommand = this.GetService<IDelegateCommandFactory>().CreateCommand(p =>
			{
				long id;
				if (long.TryParse(model.SelectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
					OpenActivityInstance(id);
			}, null);
		}

		/// <summary>
		/// Rolls the workflow instance back to the activity instance. A rollback an activity
		/// refuses shows why in the confirmation view, which offers to force it when the activity
		/// allows; a rollback done shows the activity instance again.
		/// </summary>
		internal void Rollback(ActivityInstance activityInstance, bool force, bool branchOnly)
		{
			WorkflowInstanceRollbackResult result = WorkflowRuntime.Engine.GetService<IWorkflowExecutionService>().RollbackToActivityInstance(
				activityInstance.WorkflowInstance, new WorkflowInstanceRollbackParameters { ActivityInstanceId = activityInstance.Id, ForceRollback = force, BranchOnly = branchOnly });

			if (result != null && result.Cancelled)
			{
				var view = this.CreateView<IActivityRollbackConfirmationUIView>("ActivityRollbackConfirmationView");
				var model = new ActivityRollbackConfirmationViewModel(view)
				{
					CancelReason = result.CancelReason,
					SupportsForceRollback = result.SupportsForceRollback,
					ForceRollbackConfirmationText = Resources.GetResourceString("ForceRollbackConfirmation"),
					ForceRollbackButtonText = Resources.GetResourceString("ForceRollback"),
					BranchOnly = branchOnly
				};
				model.Rollback = this.GetService<IDelegateCommandFactory>().CreateCommand(p => Rollback(activityInstance, model.ForceRollback, model.BranchOnly), null);
				Navigate(new UIViewContext("ActivityRollbackConfirmationView", view, activeController));
				return;
			}

			rootController.SetWorkflowInstance(WorkflowRuntime.Engine.GetService<IWorkflowExecutionService>().GetWorkflowInstance(activityInstance.WorkflowInstanceId));
			BindRootViewModels();
			OpenActivityInstance(activityInstance.Id);
		}

		/// <summary>
		/// The executor of the message activity that sent the message, or null.
		/// </summary>
		private static IMessageActivityExecutor GetMessageExecutor(ActivityInstance activityInstance)
		{
			return activityInstance != null && activityInstance.Activity is IMessageActivity
				? activityInstance.GetExecutor<IMessageActivityExecutor>()
				: null;
		}

		/// <summary>
		/// The last child of every controller this application opens: the recipient dialogs of a
		/// message whose activity allows what they do, and the rollback to an activity instance.
		/// </summary>
		private sealed class ExplorerController : Controller
		{
			private readonly AspWorkflowExplorerApplication application;
			private readonly object model;

			internal ExplorerController(AspWorkflowExplorerApplication application, object model)
				: base(application)
			{
				this.application = application;
				this.model = model;
			}

			public override UIViewDescriptor GetView(string viewName)
			{
				var message = model as MessageInstance;
				IMessageActivityExecutor executor = message == null ? null : GetMessageExecutor(message.ActivityInstance);
				bool offered = executor != null && (viewName == "ReassignMessageRecipientsView" ? executor.CanReassignMessage()
					: viewName == "RecallMessageRecipientsView" ? executor.CanRecallMessage()
					: viewName == "AddMessageRecipientsView" && executor.CanSendMessage());
				if (!offered)
					return base.GetView(viewName);

				return new UIViewDescriptor(viewName, Container.CreateCommand<bool>(viewName + "Command",
					isPostBack => application.Navigate(new UIViewContext(viewName, Container.CreateView<IUIView>(viewName), this))));
			}

			public override IDelegateCommand GetCommand(string commandName)
			{
				var activityInstance = model as ActivityInstance;
				if (commandName == RollbackCommandName && activityInstance != null)
					return application.GetService<IDelegateCommandFactory>().CreateCommand(commandName, p => application.Rollback(activityInstance, false, false), null);

				return base.GetCommand(commandName);
			}
		}
	}
}
