/*
 * Specializes the activity form adapter for a task instance. It runs the base form logic on the
 * task's activity instance, but with a TaskExecutor bound to the task. It builds a task view
 * model, points OData at the task's message and adds fetch and return commands. Submitting passes
 * the task's close flags to the executor as options. Fetch and return follow the same pattern as
 * submit: a temporary invoker runs the activity through the root workflow controller, is cleared
 * afterward, and on success the controller's default view is reopened.
 */
using System.Globalization;
using SelleZo.Sequence.Forms.Client.Views;

namespace SelleZo.Sequence.Forms.Client.Controllers
{
    using Core;
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Client;
    using SelleZo.Sequence.Forms.Activities;
    using System;
    using SelleZo.Sequence.Forms.Client.ViewModels;
    using SelleZo.Sequence.Operations;

    public class TaskInstanceFormControllerAdapter : ActivityInstanceFormControllerAdapter
    {
        private TaskInstance taskInstance;
        private IDelegateCommand fetchCommand;
        private IDelegateCommand returnCommand;

        /// <summary>
        /// The TaskExecutor passed to the base constructor is what Executor returns, which is why
        /// the TaskExecutor property's cast holds.
        /// </summary>
        public TaskInstanceFormControllerAdapter(TaskInstance taskInstance, IServiceProvider serviceProvider)
            : base(taskInstance.ActivityInstance, new TaskExecutor(taskInstance), serviceProvider)
        {
            this.taskInstance = taskInstance;
            // These named commands are handed out through GetCommand as sysFetchCommand and
            // sysReturnCommand; ConfigureModel creates separate command objects for each model.
            this.fetchCommand = base.ServiceProvider.GetService<IDelegateCommandFactory>().CreateCommand("sysFetchCommand", p => FetchOrReturnTask(true), p => CanFetchOrReturn(true));
            this.returnCommand = base.ServiceProvider.GetService<IDelegateCommandFactory>().CreateCommand("sysReturnCommand", p => FetchOrReturnTask(false), p => CanFetchOrReturn(false));
        }

        protected TaskExecutor TaskExecutor
        {
            get { return (TaskExecutor)base.Executor; }
        }

        public override IDelegateCommand GetCommand(string commandName)
        {
            if (commandName == "sysFetchCommand")
            {
                return this.fetchCommand;
            }

            if (commandName == "sysReturnCommand")
            {
                return this.returnCommand;
            }

            return base.GetCommand(commandName);
        }

        protected override FormViewModel CreateModel(bool isPostBack, IFormViewTemplate template)
        {
            // The task model receives the controller, which FormController has already attached by
            // the time any view model is requested.
            return new TaskViewModel(ServiceProvider.CreateView<ITaskUIView>("AspTaskView"), Controller);
        }

        protected override void ConfigureModel(FormViewModel model, bool isPostBack, IFormViewTemplate template)
        {
            base.ConfigureModel(model, isPostBack, template);

            // Replaces the base OData URL so requests go to the task's message, e.g. task id 7
            // gives msg(7)/.
            model.ODataServiceUrlFormatString = "~/sequenceservices/odata/activitydata.svc/{0}/msg(" + taskInstance.Id.ToString(CultureInfo.InvariantCulture) + ")/";

            // The cast holds because CreateModel in this class returns a TaskViewModel.
            TaskViewModel taskModel = (TaskViewModel)model;
            taskModel.Fetch = ServiceProvider.GetService<IDelegateCommandFactory>().CreateCommand(p => FetchOrReturnTask(true), p => CanFetchOrReturn(true));
            taskModel.Return = ServiceProvider.GetService<IDelegateCommandFactory>().CreateCommand(p => FetchOrReturnTask(false), p => CanFetchOrReturn(false));
        }

        protected override void SubmitChanges(FormViewModel model)
        {
            TaskViewModel taskModel = (TaskViewModel)model;
            // ForceCloseActivity fills the first two options; the task and all-tasks close flags
            // come from the task model.
            TaskExecutor.SubmitTaskOptions options = new TaskExecutor.SubmitTaskOptions(taskModel.ForceCloseActivity, taskModel.ForceCloseActivity, taskModel.ForceCloseTask, taskModel.ForceCloseAllTasks);

            base.Executor.SubmitChanges(model.DataContextManager, options);
        }

        private bool CanFetchOrReturn(bool fetch)
        {
            TaskExecutor executor = TaskExecutor;
            if (fetch)
            {
                return executor.CanFetch();
            }
            else
            {
                return executor.CanReturn();
            }
        }

        private void FetchOrReturnTask(bool fetch)
        {
            TaskExecutor executor = this.TaskExecutor;
            executor.Invoker = new OperationInvoker<ActivityOperationContext>(ctx => ServiceProvider.GetService<SelleZo.Sequence.Client.Controllers.RootWorkflowController>().ExecuteActivity(ActivityExecutionContext.Create(taskInstance.ActivityInstance, ctx), false, true));

            try
            {
                if (fetch)
                {
                    executor.Fetch();
                }
                else
                {
                    executor.Return();
                }
            }
            catch
            {
                Controller.ShowNotificationView(ServiceProvider, new SelleZo.Sequence.Client.Models.NotificationData()
                {
                    Message = ServiceProvider.GetService<IGlobalResourceProvider>().GetResourceString("ErrorSavingData"),
                    ImageType = SelleZo.Sequence.Client.Models.NotificationImageType.Warning
                });
                // On failure the warning is shown and the default view is not reopened; the
                // finally block still clears the invoker.
                return;
            }
            finally
            {
                executor.Invoker = null;
            }

            // After a successful fetch or return the default form view is reloaded without
            // postback. If the controller has no default view, a warning says no form view is
            // active.
            IDelegateCommand<bool> command = Controller.DefaultViewCommand;
            if (command != null)
            {
                command.Execute(false);
            }
            else
            {
                Controller.ShowNotificationView(ServiceProvider, new SelleZo.Sequence.Client.Models.NotificationData()
                {
                    Message = ServiceProvider.GetService<IGlobalResourceProvider>().GetResourceString("ErrorNoActiveFormView"),
                    ImageType = SelleZo.Sequence.Client.Models.NotificationImageType.Warning
                });
            }
        }
    }
}
