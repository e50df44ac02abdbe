/*
 * Adapts an activity instance whose activity is a form activity to the form controller. It builds
 * the view model a form view binds to and wires the model's Submit command. GetViewModel calls
 * CreateModel and then ConfigureModel, both overridable, so subclasses can swap the model type or
 * add settings after the base ones. Submitting installs a temporary invoker on the executor that
 * runs the activity through the root workflow controller, then calls SubmitChanges. The invoker
 * and the force-close flag are cleared afterward whether or not the save worked.
 */
using System.Globalization;

namespace SelleZo.Sequence.Forms.Client.Controllers
{
    using SelleZo.Sequence.Activities.Operations;
    using Core;
    using SelleZo.Sequence.Data;
    using Forms.Activities;
    using Forms.Client.ViewModels;
    using SelleZo.Sequence.Operations;
    using SelleZo.Sequence.Client;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Runtime;
    using System;
    
    public class ActivityInstanceFormControllerAdapter : FormControllerAdapter
    {
        private ActivityInstance activityInstance;
        private IFormActivity form;
        private IServiceProvider serviceProvider;
        private IEntityBoundActivityExecutor executor;

        /// <summary>
        /// Uses the executor obtained from the activity instance itself.
        /// </summary>
        public ActivityInstanceFormControllerAdapter(ActivityInstance activityInstance, IServiceProvider serviceProvider)
            : this(activityInstance, null, serviceProvider)
        {
        }

        public ActivityInstanceFormControllerAdapter(ActivityInstance activityInstance,
            IEntityBoundActivityExecutor executor, IServiceProvider serviceProvider)
        {
            this.activityInstance = activityInstance;
            this.serviceProvider = serviceProvider;

            // The cast throws InvalidCastException when the instance's activity does not implement
            // IFormActivity.
            this.form = (IFormActivity)activityInstance.Activity;
            // An executor passed in explicitly wins over the instance's own; this is how the task
            // adapter substitutes a TaskExecutor.
            this.executor = executor ?? activityInstance.GetExecutor<IEntityBoundActivityExecutor>();
        }
        public override IFormDefinition Form
        {
            get { return this.form; }
        }

        protected IServiceProvider ServiceProvider
        {
            get { return this.serviceProvider; }
        }

        protected IEntityBoundActivityExecutor Executor
        {
            get { return this.executor; }
        }

        public override FormViewModel GetViewModel(bool isPostBack, IFormViewTemplate template)
        {
            var model = CreateModel(isPostBack, template);
            ConfigureModel(model, isPostBack, template); // Configures common model properties
            return model;
        }

        /// <summary>
        /// The default model wraps a view created under the name AspFormView; the task adapter
        /// overrides this to return a task model.
        /// </summary>
        protected virtual FormViewModel CreateModel(bool isPostBack, IFormViewTemplate template)
        {
            return new FormViewModel(serviceProvider.CreateView<Views.IFormUIView>("AspFormView")); 
        }

        protected virtual void ConfigureModel(FormViewModel model, bool isPostBack, IFormViewTemplate template)
        {
            model.ActivityInstance = this.activityInstance;
            model.ViewTemplate = template;

            // The data manager comes from the executor and is stored on the model, where
            // SubmitChanges later reads it back.
            var dataContext = executor.CreateDataManager();

            // An EntityTimeZoneInfo service is added to the data context only when the user's
            // original time zone is set and is not the TimeZoneInfo.Local object.
            var currentTimeZone = WorkflowRuntime.Engine.GetCurrentUser().OriginalUserInfo.TimeZone;
            if (currentTimeZone != null &&
                currentTimeZone != TimeZoneInfo.Local)
            {
                dataContext.CommonServices.AddService(new EntityTimeZoneInfo(currentTimeZone));
            }

            model.DataContextManager = dataContext;
            // Both format strings embed the instance id in invariant culture, e.g. id 42 gives
            // ViewFile.aspx?activityInstanceId=42&fileid={0}. The {0} placeholder is left open for
            // the file id, or for the leading segment of the OData URL.
            model.AttachmentUrlFormatString = SelleZo.Sequence.Client.Web.Utils.PathUtil.LayoutsVirtualPath + "ViewFile.aspx?activityInstanceId=" + activityInstance.Id.ToString(CultureInfo.InvariantCulture) + "&fileid={0}";
            model.ODataServiceUrlFormatString = "~/sequenceservices/odata/activitydata.svc/{0}/act(" + activityInstance.Id.ToString(CultureInfo.InvariantCulture) + ")/";
            model.DefaultSubmitErrorMessage = serviceProvider.GetService<IGlobalResourceProvider>().GetResourceString("ErrorSavingData");

            // The command closes over this model, so each model submits its own data context;
            // whether it is enabled follows the executor's CanSubmitChanges.
            model.Submit = serviceProvider.GetService<IDelegateCommandFactory>().CreateCommand(p => SubmitForm(model), p => CanSubmitForm());
        }

        /// <summary>
        /// Passes the force-close flag to the executor as the string "1" or "0"; the task adapter
        /// overrides this to pass structured options.
        /// </summary>
        protected virtual void SubmitChanges(FormViewModel model)
        {
            executor.SubmitChanges(model.DataContextManager, model.ForceCloseActivity ? "1" : "0");
        }

        private bool CanSubmitForm()
        {
            return this.executor.CanSubmitChanges();
        }

        /// <summary>
        /// The invoker is set before SubmitChanges so it is in place during the submit, and removed
        /// in finally so a later call does not keep this model's callback.
        /// </summary>
        private void SubmitForm(FormViewModel model)
        {
            ((OperationExecutor)this.executor).Invoker = new OperationInvoker<ActivityOperationContext>(ctx =>
            {
                var cmd = serviceProvider.GetService<SelleZo.Sequence.Client.Controllers.RootWorkflowController>().ExecuteActivity(ActivityExecutionContext.Create(activityInstance, ctx), ctx.ForceCloseActivity, ctx.ForceCloseActivity);

                // When the context does not force-close the activity, nothing happens after
                // ExecuteActivity. Otherwise a returned command is executed, or, when there is
                // none, an information notification reports that the data was submitted.
                if (!ctx.ForceCloseActivity)
                {
                    return;
                }

                if (cmd == null)
                {
                    Controller.ShowNotificationView(serviceProvider, new SelleZo.Sequence.Client.Models.NotificationData()
                    {
                        Message = serviceProvider.GetService<IGlobalResourceProvider>().GetResourceString("DataSubmittedNotification"),
                        ImageType = SelleZo.Sequence.Client.Models.NotificationImageType.Information
                    });
                }
                else
                {
                    cmd.Execute(false);
                }
            });
            // Error state is reset before each attempt, so a successful submit clears an earlier
            // failure.
            model.IsSubmitFaulted = false;
            model.SubmitError = null;

            try
            {
                SubmitChanges(model);
            }
            catch (Exception ex)
            {
                model.IsSubmitFaulted = true;
                // The original exception is kept as the inner exception behind the localized error
                // message.
                model.SubmitError = new InvalidOperationException(
                    serviceProvider.GetService<IGlobalResourceProvider>().GetResourceString("ErrorSavingData"), ex);

                // A permissions warning is shown only for UnauthorizedAccessException while
                // closing the activity; other failures are reported only through the model's error
                // fields.
                if (ex is System.UnauthorizedAccessException &&
                    model.ForceCloseActivity)
                {
                    Controller.ShowNotificationView(serviceProvider, new SelleZo.Sequence.Client.Models.NotificationData()
                    {
                        Message = serviceProvider.GetService<IGlobalResourceProvider>().GetResourceString("InsufficientPermissions"),
                        ImageType = SelleZo.Sequence.Client.Models.NotificationImageType.Warning
                    });
                }
            }
            finally
            {
                ((OperationExecutor)this.executor).Invoker = null;
                // Resetting ForceCloseActivity makes each close request apply to a single submit.
                model.ForceCloseActivity = false;
            }
        }
    }
}
