/*
 * Builds the models the explorer's views get for the workflow instance open in rootController and
 * for the controller now active. BindRootViewModels rebuilds the root view's own model and then
 * each region view's model through CreateRootViewModel. That method, and CreateViewModel for views
 * shown by name, pick a builder by the view's interface, and views CreateViewModel does not
 * recognise go on to the dialog builders. The form model's Save and Submit both end in
 * RunFormActivity, which runs the activity with the posted data and turns any failure into a flag
 * on the model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.UI;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Client.Web
{
	/// <summary>
	/// The models this application gives the views: those of the root view's bars, and those of
	/// the views it shows itself.
	/// </summary>
	public partial class AspWorkflowExplorerApplication
	{
		private IGlobalResourceProvider Resources
		{
			// The provider is fetched from the services on every access rather than stored.
			get { return this.GetService<IGlobalResourceProvider>(); }
		}

		/// <summary>
		/// Gives the views of the root view's regions new models for what is open now.
		/// </summary>
		private void BindRootViewModels()
		{
			var regions = RootView.RegionManager as RegionManager;
			// With a region manager of any other type the method returns before touching anything,
			// including the root view's DataContext.
			if (regions == null)
				return;

			WorkflowInstance instance = rootController.WorkflowInstance;
			// With no workflow instance open, the title is null.
			RootView.DataContext = new WorkflowExplorerViewModel(RootView, this) { Title = instance == null ? null : instance.Workflow.Name };
			foreach (IUIView view in regions.Views)
			{
				CreateRootViewModel(view);
			}
		}

		/// <summary>
		/// Gives a view of the root view's bars its model for what is open (an empty one when
		/// nothing is); the stage bar's model is also a service of the application.
		/// </summary>
		internal void CreateRootViewModel(IUIView view)
		{
			WorkflowInstance instance = rootController.WorkflowInstance;

			if (view is IWorkflowStageBarUIView)
			{
				var model = new WorkflowStageBarViewModel((IWorkflowStageBarUIView)view);
				// Stages are set only when an instance is open.
				if (instance != null)
					model.Stages = GetStages(instance);
				// Removing before adding keeps exactly one registered stage bar model, the one
				// made last.
				services.RemoveService(typeof(WorkflowStageBarViewModel));
				services.AddService(typeof(WorkflowStageBarViewModel), model);
			}
			else if (view is IWorkflowTreeUIView)
			{
				CreateHierarchyViewModel((IWorkflowTreeUIView)view, instance);
			}
			else if (view is ITabsUIView)
			{
				CreateTabsViewModel((ITabsUIView)view);
			}
			else if (view is IToolBarUIView)
			{
				CreateToolBarViewModel((IToolBarUIView)view);
			}
			else if (view is IExternalLinksUIView)
			{
				new ExternalLinksViewModel((IExternalLinksUIView)view, rootController, Resources);
			}
			else if (instance != null && (view is IWorkflowPropertiesUIView || (view is IActivityPropertiesUIView && activeController is ActivityController)))
			{
				CreateViewModel(view);
			}
		}

		/// <summary>
		/// Gives a view shown by name the model of what is open; a view this application has no
		/// model for keeps none.
		/// </summary>
		private void CreateViewModel(IUIView view)
		{
			WorkflowInstance instance = rootController.WorkflowInstance;
			var activityController = activeController as ActivityController;
			var messageController = activeController as MessageController;

			// The checks run in order and the first matching interface wins, so a view
			// implementing more than one gets the model of the earliest branch.
			if (view is INotificationUIView)
			{
				new NotificationViewModel((INotificationUIView)view, new NotificationData());
			}
			else if (view is IWorkflowDiagramUIView)
			{
				new WorkflowDiagramViewModel((IWorkflowDiagramUIView)view, instance);
			}
			else if (view is IProcessWallUIView)
			{
				new ProcessWallViewModel((IProcessWallUIView)view, instance, Resources);
			}
			else if (view is IWorkflowPropertiesUIView)
			{
				new PropertiesViewModel(view, rootController) { Title = instance.Workflow.Name, Properties = GetProperties(instance) };
			}
			else if (view is IActivityPropertiesUIView && activityController != null)
			{
				ActivityInstance activityInstance = activityController.ActivityInstance;
				new PropertiesViewModel(view, activityController) { Title = activityInstance.Activity.Name, Properties = GetProperties(activityInstance) };
			}
			else if (view is IMessageDetailsUIView && messageController != null)
			{
				CreateMessageDetailsViewModel((IMessageDetailsUIView)view, messageController.MessageInstance);
			}
			else if (view is IFormUIView)
			{
				CreateFormViewModel((IFormUIView)view, activityController, messageController);
			}
			else
			{
				// Every other view is handed to the dialog builders, which leave it without a
				// model when none of their cases fits.
				CreateDialogViewModel(view, activityController, messageController);
			}
		}

		private IList<StageData> GetStages(WorkflowInstance instance)
		{
			var stages = new List<StageData>();
			WorkflowStageDefinition definition = instance.Workflow.Stages;
			// An empty list, not null, comes back when the workflow has no stage definition, hides
			// its stages or names no stage set; the same happens when the set cannot be found.
			if (definition == null || !definition.UIVisible || string.IsNullOrEmpty(definition.StageSetName))
				return stages;

			WorkflowStageItemSet set = WorkflowStageItemSet.GetStageItemSet(definition.StageSetName, instance.Engine);
			if (set != null)
			{
				foreach (WorkflowStageItem item in set.Items)
				{
					// Marks the item whose name equals the instance's stage exactly. For example,
					// items Draft, Review and Done with stage Review select only Review; a stage
					// that matches no item selects none.
					stages.Add(new StageData { Name = item.Name, Selected = item.Name == instance.Stage });
				}
			}
			return stages;
		}

		private IList<PropertyData> GetProperties(WorkflowInstance instance)
		{
			return new List<PropertyData>
			{
				new PropertyData { Name = "Id", LocalizedName = Resources.GetResourceString("Id"), Value = instance.Id.ToString(CultureInfo.CurrentCulture), RawValue = instance.Id },
				new PropertyData { Name = "Status", LocalizedName = Resources.GetResourceString("Status"), Value = instance.Status.ToString(), RawValue = instance.Status },
				new PropertyData { Name = "CreatedAt", LocalizedName = Resources.GetResourceString("CreatedAt"), Value = instance.CreatedAt.ToString(CultureInfo.CurrentCulture), RawValue = instance.CreatedAt },
				new PropertyData { Name = "Stage", LocalizedName = Resources.GetResourceString("Stage"), Value = instance.Stage, RawValue = instance.Stage, Visible = !string.IsNullOrEmpty(instance.Stage) }
			};
		}

		private IList<PropertyData> GetProperties(ActivityInstance activityInstance)
		{
			return new List<PropertyData>
			{
				new PropertyData { Name = "Status", LocalizedName = Resources.GetResourceString("Status"), Value = activityInstance.Status.ToString(), RawValue = activityInstance.Status },
				new PropertyData { Name = "CompletedAt", LocalizedName = Resources.GetResourceString("CompletedAt"), Value = activityInstance.CompletedAt.HasValue ? activityInstance.CompletedAt.Value.ToString(CultureInfo.CurrentCulture) : string.Empty, RawValue = activityInstance.CompletedAt, Visible = activityInstance.CompletedAt.HasValue }
			};
		}

		/// <summary>
		/// The tree of the workflow instance and its activity instances; clicking a node opens
		/// the activity instance's default view (its properties when it has none).
		/// </summary>
		private void CreateHierarchyViewModel(IWorkflowTreeUIView view, WorkflowInstance instance)
		{
			HierarchyItem root = null;
			if (instance != null)
			{
				// The workflow node's value is "0", so navigating from it opens activity instance
				// id 0.
				root = new HierarchyItem { Title = instance.Workflow.Name, Value = "0", Tag = instance };
				foreach (ActivityInstance activityInstance in instance.ActivityInstances)
				{
					// Each activity instance gets a controller whose hierarchy provider adds that
					// instance's nodes under the workflow node.
					CreateActivityController(activityInstance).HierarchyProvider.Populate(root, activityInstance);
				}
			}

			var model = new WorkflowHierarchyViewModel(view) { RootNode = root };
			// Without an open instance the tree has no root and no expand or collapse tool tips.
			if (root != null)
			{
				model.ExpandImageToolTip = Resources.GetResourceString("Expand");
				model.CollapseImageToolTip = Resources.GetResourceString("Collapse");
			}
			var commands = this.GetService<IDelegateCommandFactory>();
			model.NavigateToContentCommand = commands.CreateCommand(p =>
			{
				long id;
				// TryParse's result is not checked: a value that is not an integer leaves id at 0,
				// and that id is opened like any other.
				long.TryParse(model.SelectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
				OpenActivityInstance(id);
			}, null);
			model.ExecuteContextMenuCommand = commands.CreateCommand(p =>
			{
				// activeController is read when the command runs, so the context menu acts through
				// whichever controller is active at that moment. The command runs only if it
				// exists and accepts the selected value.
				IDelegateCommand command = activeController.GetCommand(model.SelectedCommand);
				if (command != null && command.CanExecute(model.SelectedValue))
					command.Execute(model.SelectedValue);
			}, null);
		}

		private void CreateMessageDetailsViewModel(IMessageDetailsUIView view, MessageInstance message)
		{
			new MessageDetailsViewModel(view)
			{
				// The window title and the subject both show the message's subject. A missing
				// sender or recipient shows as an empty string, and a message without attachments
				// gets an empty list.
				WindowTitle = message.Subject,
				SubjectTitle = Resources.GetResourceString("Subject"),
				Subject = message.Subject,
				FromTitle = Resources.GetResourceString("From"),
				From = message.From == null ? string.Empty : message.From.DisplayName,
				ToTitle = Resources.GetResourceString("To"),
				To = message.To == null ? string.Empty : message.To.DisplayName,
				DateTitle = Resources.GetResourceString("Date"),
				Date = message.CreatedAt.ToString(CultureInfo.CurrentCulture),
				AttachmentsTitle = Resources.GetResourceString("Attachments"),
				Attachments = message.HasAttachments
					? message.Attachments.Cast<MessageAttachmentInstance>().Select(a => new MessageAttachmentData { Id = a.Id, MessageInstanceId = message.Id, Name = a.FileName }).ToList()
					: new List<MessageAttachmentData>(),
				Body = message.Body,
				BodyFormat = message.Format
			};
		}

		/// <summary>
		/// The form of the activity instance open (of the task's activity instance for a task):
		/// DataBinding reads the page of rows the view asks for (a task's own rows); Save stores the
		/// posted data, Submit stores it and completes the activity (and the task), both by running
		/// the activity with it.
		/// </summary>
		private void CreateFormViewModel(IFormUIView view, ActivityController activityController, MessageController messageController)
		{
			// A task is recognised by its runtime type; any other open message counts as no task.
			var task = messageController == null ? null : messageController.MessageInstance as TaskInstance;
			ActivityInstance activityInstance = task != null ? task.ActivityInstance : activityController == null ? null : activityController.ActivityInstance;
			// With no activity instance there is nothing to show a form for, so the view keeps no
			// model.
			if (activityInstance == null)
				return;

			FormViewModel model;
			var taskView = view as ITaskFormUIView;
			// The task form model is built only when the view is a task form and a task is open;
			// otherwise a plain form model is used.
			if (taskView != null && task != null)
			{
				int userId = WorkflowRuntime.Engine.GetCurrentUser().UserId;
				// A FetchedById of null and one of 0 both count as not fetched.
				bool fetched = activityInstance.FetchedById.HasValue && activityInstance.FetchedById.Value != 0;
				// Fetch and return apply only to queue tasks not yet completed. For example, with
				// FetchedById 7, user 7 can return and nobody can fetch; with FetchedById null,
				// any user can fetch.
				var taskModel = new TaskFormViewModel(taskView)
				{
					TaskInstance = task,
					CanFetch = task.IsQueue && !task.IsCompleted && !fetched,
					CanReturn = task.IsQueue && !task.IsCompleted && fetched && activityInstance.FetchedById.Value == userId,
					FetchTaskText = Resources.GetResourceString("FetchTask"),
					ReturnTaskText = Resources.GetResourceString("ReturnTask")
				};
				var commandFactory = this.GetService<IDelegateCommandFactory>();
				taskModel.Fetch = commandFactory.CreateCommand(p => task.Fetch(), null);
				taskModel.Return = commandFactory.CreateCommand(p => task.Return(), null);
				model = taskModel;
			}
			else
			{
				model = new FormViewModel(view);
			}

			model.ActivityInstance = activityInstance;
			var commands = this.GetService<IDelegateCommandFactory>();
			// Save and Submit differ only in the submit flag passed to RunFormActivity.
			model.Save = commands.CreateCommand(p => RunFormActivity(model, false), null);
			model.Submit = commands.CreateCommand(p => RunFormActivity(model, true), null);

			// The data source is built anew on each binding, from the task when one is open and
			// otherwise from the activity instance. The view's current page, search and sort
			// settings are passed along.
			view.DataBinding += (sender, e) =>
			{
				FormDataSource source = model.FormActivity.GetFormDataSource(task != null ? (object)task : activityInstance);
				var arguments = new FormDataSourceSelectArguments(view.PageIndex, view.PageSize)
				{
					SearchCriteria = view.SearchCriteria,
					OrderBy = view.OrderBy,
					OrderDirection = view.OrderDirection.ToString()
				};
				var subform = view.FormOwner as SubformField;
				// A view owned by a subform field reads that subform's rows; any other view reads
				// the form's own rows.
				view.Data = subform != null ? source.GetSubformDataView(subform, arguments) : source.GetFormDataView(arguments);
			};
		}

		private void RunFormActivity(FormViewModel model, bool submit)
		{
			// Cleared first so the flag reflects only this run.
			model.SavingErrors = false;
			try
			{
				var taskModel = model as TaskFormViewModel;
				var arguments = taskModel != null
					? new TaskActivityDataSourceUpdateArguments(taskModel.TaskInstance, model.Data, submit, submit || taskModel.SetTaskCompleted, taskModel.SetAllTasksCompleted)
					: new FormActivityDataSourceUpdateArguments(model.Data, submit);
				// The third argument is true only for a submit on a model whose
				// CanNavigateFromView is set.
				rootController.ExecuteActivity(ActivityExecutionContext.Create(model.ActivityInstance, arguments), submit, submit && model.CanNavigateFromView);
			}
			catch (Exception ex)
			{
				// Errors are traced when runtime error tracing is on and are never rethrown; the
				// caller learns of them only through SavingErrors.
				if (SelleZo.Sequence.Diagnostics.DiagnosticUtility.Runtime.ShouldTraceError)
				{
					SelleZo.Sequence.Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(ex);
				}
				model.SavingErrors = true;
			}
		}
	}
}
