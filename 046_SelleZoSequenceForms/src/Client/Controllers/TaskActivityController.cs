/*
 * Controls activity instances of task activities and supplies the builder that picks a controller
 * for them. TaskActivityController creates its own TaskActivityExecutor, which decides whether a
 * message view can be created and sends the task. It also lazily builds task-specific hierarchy
 * and tabs providers. The builder accepts activity and task instance models for TaskActivity types
 * and registers the task instance form binding only for task instances. It creates a
 * TaskController or a TaskActivityController depending on the model's runtime type.
 */
namespace SelleZo.Sequence.Forms.Client.Controllers
{
    using System;

    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Client.Controllers;
    using SelleZo.Sequence.Client.Models;
    using SelleZo.Sequence.Operations;
    using SelleZo.Sequence.Forms.Activities;
    using SelleZo.Sequence.Client;
    using SelleZo.Sequence.Forms.Client.Models;

    public class TaskActivityController : MessageActivityController
    {
        private IServiceProvider container;
        private ActivityInstance instance;
        private TaskActivityExecutor executor;
        private IHierarchyProvider defaultHierarchyProvider; 
        private ITabsProvider defaultTabsProvider;

        public TaskActivityController(ActivityInstance activityInstance, IServiceProvider container)
            :
            base(activityInstance, container)
        {
            this.container = container;
            this.instance = activityInstance;
            // Each controller gets its own executor for this instance; CanCreateMessageView and
            // SendMessage both go through it.
            this.executor = new TaskActivityExecutor(this.instance);
        }

        protected override IHierarchyProvider DefaultHierarchyProvider
        {
            get
            {
                if (defaultHierarchyProvider == null)
                {
                    defaultHierarchyProvider = new TaskActivityHierarchyProvider(this);
                }
                return defaultHierarchyProvider;
            }
        }

        protected override ITabsProvider DefaultTabsProvider
        {
            get
            {
                if (defaultTabsProvider == null)
                {
                    defaultTabsProvider = new TaskActivityTabsProvider(this);
                }
                return defaultTabsProvider;
            }
        }

        /// <summary>
        /// A message view can be created only while the executor reports that the task can be sent.
        /// </summary>
        protected override bool CanCreateMessageView(bool isPostBack)
        {
            return executor.CanSendTask();
        }

        protected override void SendMessage(Message message, bool sendAnother)
        {
            // The invoker runs the activity through this controller. Its first flag is the inverse
            // of sendAnother, so sending another task passes false and finishing passes true.
            this.executor.Invoker = new OperationInvoker<ActivityOperationContext>(ctx => this.ExecuteActivity(ActivityExecutionContext.Create(this.ActivityInstance, ctx), !sendAnother, true));

            try
            {
                // The cast to Task is inside the try, so a failed cast is caught as well. Any
                // exception while sending is shown as a warning notification and is not rethrown.
                this.executor.SendTask((Task)message, true);
            }
            catch
            {
                this.ShowNotificationView(container, new NotificationData()
                {
                    Message = container.GetService<IGlobalResourceProvider>().GetResourceString("ErrorSavingData"),
                    ImageType = NotificationImageType.Warning
                });
            }
        }
    }

    internal sealed class TaskActivityControllerFactoryBuilder : ControllerFactoryBuilder, IControllerFactory
    {
        internal TaskActivityControllerFactoryBuilder()
        {
        }

        public override bool CanBuildControllerFactory(ControllerFactoryBuilderContext context)
        {
            // Both ActivityInstance and TaskInstance models qualify, but only when the model
            // builder type is a TaskActivity.
            return (context.ModelType == typeof(ActivityInstance) || context.ModelType == typeof(TaskInstance)) && typeof(TaskActivity).IsAssignableFrom(context.ModelBuilderType);
        }

        protected override IControllerFactory BuildParentControllerFactory(ControllerFactoryBuilderContext context)
        {
            // Only task instance models need the form binding; activity instance models are served
            // by TaskActivityController directly.
            if (context.ModelType == typeof(TaskInstance))
            {
                context.RegisterBinding(new TaskInstanceFormControllerFactoryBinding());
            }

            return this;
        }

        Controller IControllerFactory.CreateController(object model, IServiceProvider provider)
        {
            // Dispatch is by the model's runtime type; any model that is not a TaskInstance is
            // cast to ActivityInstance, and that cast throws if it does not fit.
            if (model is TaskInstance)
            {
                return new TaskController((TaskInstance)model, provider);
            }

            return new TaskActivityController((ActivityInstance)model, provider);
        }
    }
}
