/*
 * Models a workflow activity that blocks until its task is handled and carries a task message, a
 * form template, tabs and an entity data model. When the runtime asks for an instance, a disabled
 * task yields null, a popup task gets a bare base instance, and any other task goes through
 * CreateTaskInstances, which under multiple instancing spreads recipient results over several
 * activity instances. Execute moves a freshly created instance to Pending before any base
 * execution runs. GetExecutor returns a TaskActivityExecutor for activity instances and a
 * TaskExecutor for task instances. The authorization extension limits an unfetched queued task
 * instance to read access.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Xml.Linq;
using System.Xml.Schema;

using SelleZo.Sequence;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Forms.ComponentModel;
using RsCategoryAttribute = SelleZo.Sequence.Forms.ComponentModel.RsCategoryAttribute;
using RsDescriptionAttribute = SelleZo.Sequence.Forms.ComponentModel.RsDescriptionAttribute;
using RsDisplayNameAttribute = SelleZo.Sequence.Forms.ComponentModel.RsDisplayNameAttribute;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Diagnostics;
using SelleZo.Sequence.Forms.Utility;

namespace SelleZo.Sequence.Forms.Activities
{
    /// <summary>
    /// Represents smart task activity.
    /// </summary>
    /// <remarks>
    /// Task activity can be customized for different needs. This is usually done in design time but can also be changed
    /// at run time. Basic customization involves UI customization which is done by customizing the form template and task definition.
    /// The form data is stored in activity data model.
    /// </remarks>
    [Serializable]
    [ActivityMetadata("{1b60824b-51e5-4b55-ac28-aa7b7a60df90}")]
    [DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.TaskActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [RsDisplayName("CmTaskActivityDisplayName")]
    [RsCategory("CmHumanActivitiesSection")]
    [RsDescription("CmTaskActivityDescription")]
    [ActivityImage("Task.png")]
    [Designer(@"SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormActivityDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))] 
    [Designer(@"SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormActivityWebDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    [TypeDescriptionProvider(typeof(Forms.ComponentModel.TaskActivityTypeDescriptionProvider))]
    [ToolboxBitmap(typeof(TaskActivity), "Toolbox.Bitmaps.TaskActivity.bmp")]
    [ComponentController(typeof(Client.Controllers.TaskActivityControllerFactoryBuilder), typeof(SelleZo.Sequence.Client.Controllers.IControllerFactoryBuilder))]
    public class TaskActivity : OperationalActivity, IFormActivity, IFormDefinition, IMessageActivity, IBlockingActivity,
        IEntityBoundActivity, ITaskActivity, IActivityAuthorizationExtension
    {
        #region Properties

        /// <summary>
        /// Always reports the activity as blocking; the setter discards whatever is assigned, so
        /// blocking cannot be switched off through this interface.
        /// </summary>
        bool IBlockingActivity.IsBlocking
        {
            get { return true; }
            set { }
        }

        [RsDisplayName("CmTaskActivityTask")]
        [BasicUIBrowsable(true)]
        public virtual Task Task
        {
            // Read through GetOrCreate under the key "Task"; the message interface, OnCreated,
            // Instancing and CreateInstance all reach the task through this property.
            get { return GetOrCreate<Task>("Task"); }
        }

        [Required]
        Message IMessageActivity.Message
        {
            // The task itself is the activity's message, so message-level code such as
            // DefaultMessageActivityAuthorization works on the task.
            get { return this.Task; }
        }

        [RsDisplayName("CmFormActivityFormTemplateDisplayName")]
        [RsCategory("CmFormCategory")]
        [Editor(@"SelleZo.Sequence.Design.Web.UI.Editors.ActivityFormTemplateWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [BasicUIBrowsable(true)]
        public virtual FormTemplate FormTemplate
        {
            get { return GetOrCreate<FormTemplate>("FormTemplate"); }
        }

        [RsCategory("CmFormCategory")]
        [RsDisplayName("CmFormActivityTabsDisplayName")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.FormActivityTabsWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [BasicUIBrowsable(true)]
        public virtual ActivityReferenceCollection Tabs
        {
            get
            {
                return GetOrCreate<ActivityReferenceCollection>("Tabs");
            }
        }

        IFormTemplate IFormDefinition.Template
        {
            get { return this.FormTemplate; }
        }

        /// <summary>
        /// Gets the virtual data source; the task activity has none.
        /// </summary>
        [Browsable(false)]
        [IgnoreValidation]
        public override DbDataSourceDefinition DataSource
        {
            get { return null; }
        }

        [Browsable(true)]
        [RsCategory("CmFormCategory")]
        [RsDisplayName("CmFormActivityDataModelDisplayName")]
        [Editor(@"SelleZo.Sequence.Design.Web.UI.Editors.ActivityEntityDataModelWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [BasicUIBrowsable(true)]
        public override DataModel DataModel 
        { 
            get  
            { 
                // Only re-exposes the base model with editor attributes; the explicit interface
                // members below cast it to EntityDataModel, so a model of any other type would
                // make them throw InvalidCastException.
                return base.DataModel; 
            } 
        }

        [RsCategory("CmActivityBehaviorCategory")]
        [RsDisplayName("CmTaskActivityInstancing")]
        [Editor(@"SelleZo.Sequence.Design.Web.UI.Editors.TaskActivityInstancingWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        public virtual TaskActivityInstancing Instancing
        {
            get
            {
                // A queued recipient set forces single instancing whatever value is stored, so
                // CreateTaskInstances never splits a queued task over several activity instances.
                if (this.Task.Recipients.HasQueue)
                    return TaskActivityInstancing.SingleInstancing;
                              
                return Get<TaskActivityInstancing>("Instancing");
            }
            set
            {
                // The stored value is kept even while a queue overrides it, so it applies again
                // once the recipients no longer have a queue.
                Set<TaskActivityInstancing>("Instancing", value);
            }
        }

        EntityDataModel IFormDefinition.DataModel
        {
            get { return (EntityDataModel)this.DataModel; }
        }

        Guid IFormDefinition.Id
        {
            get
            {
                return base.Id;
            }
        }

        EntityDataModel IEntityBoundActivity.DataModel
        {
            get
            {
                return (EntityDataModel)this.DataModel;
            }
        }

        Guid IEntityBoundActivity.Id
        {
            get
            {
                return base.Id;
            }
        }

        #endregion

        public TaskActivity()
        {
        }

        /// <summary>
        /// Called if the activity has been just created.
        /// </summary>
        protected override void OnCreated()
        {
            // The base setup runs first, then the new task is allowed to be reassigned, recalled
            // and sent; the summary places this at creation only, so later edits to these flags
            // are not overwritten here.
            base.OnCreated();

            Task task = this.Task;
            MessageDynamicSettings settings = task.DynamicSettings;
            settings.AllowReassign = true;
            settings.AllowRecall = true;
            settings.AllowSend = true;
        }

        /// <summary>
        /// Gets the activity view.
        /// </summary>
        /// <returns></returns>
        public override ActivityView GetView()
        {
            return  new TaskActivityView(this);
        }

        /// <summary>
        /// Creates the activity instance.
        /// </summary>
        /// <param name="ctx">The CTX.</param>
        /// <returns></returns>
        protected override ActivityInstance CreateInstance(ActivityExecutionContext ctx)
        {
            // Stays null when the task is disabled, so no instance is returned for it.
            ActivityInstance instance = null;
            Task task = this.Task;
            if (task.Enabled)
            {
                // A popup task gets a bare base instance; because CreateMessageInstances below
                // does nothing, no message instances are made for it on this path.
                if (task.Popup)
                    instance = base.CreateInstance(ctx);
                else
                    instance = CreateTaskInstances(ctx, task, false);
            }
            return instance;
        }

        /// <summary>
        /// Does nothing; the message instances are created together with the activity instances.
        /// </summary>
        protected sealed override void CreateMessageInstances(ActivityInstance activityInstance)
        {
            //Do nothing;
        }

        /// <summary>
        /// Provides the data model containing entities participating in the activity. 
        /// </summary>
        /// <returns></returns>
        protected override DataModel CreateDataModel()
        {
            return new ActivityEntityDataModel();
        }

        /// <summary>
        /// The task activity has no virtual data source.
        /// </summary>
        /// <returns></returns>
        protected sealed override DbDataSourceDefinition CreateDataSource()
        {
            // Matches the DataSource property, which also returns null.
            return null;
        }

        /// <summary>
        /// Executes the logic defined in the activity
        /// by default the activity immediately finishes.
        /// </summary>
        /// <param name="ctx">workflow execution isntance</param>
        protected override void Execute(ActivityExecutionContext ctx)
        {
            // The first call only moves a created instance to Pending and returns, so the
            // activity waits for its task. Only later calls reach the base execution.
            if (ctx.CurrentInstance.Status == ActivityInstanceStatus.Created)
            {
                ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Pending);
                return;
            }

            base.Execute(ctx);
        }

        protected override T GetExecutor<T>(object instance)
        {
            ActivityInstance activityInstance = instance as ActivityInstance;
            // IsAssignableFrom lets a request for TaskActivityExecutor or any type it derives from
            // or implements, such as IMessageActivityExecutor, be served by a new
            // TaskActivityExecutor.
            if (activityInstance != null && typeof(T).IsAssignableFrom(typeof(TaskActivityExecutor)))
            {
                return (T)(object)new TaskActivityExecutor(activityInstance);
            }

            TaskInstance taskInstance = instance as TaskInstance;
            // Checked only after the activity instance case; objects that are neither instance
            // kind, or requests for other executor types, fall through to the base.
            if (taskInstance != null && typeof(T).IsAssignableFrom(typeof(TaskExecutor)))
            {
                return (T)(object)new TaskExecutor(taskInstance);
            }

            return base.GetExecutor<T>(instance);
        }

        protected override IEnumerable<IPersistenceManager> GetPersistanceManagers()
        {
            // Each call builds a new FormActivityHelper over this activity and takes its
            // persistence managers.
            return new FormActivityHelper(this).GetPersistanceManagers();
        }

        protected override IEnumerable<DbDataSourceDefinition> EnumerateDataSources()
        {
            // The helper itself is the enumerable of data source definitions.
            return new FormActivityHelper(this);
        }

        private ActivityInstance CreateTaskInstances(ActivityExecutionContext ctx, Task task, bool isPopup)
        {
            WorkflowInstance workflowInstance = ctx.WorkflowInstance;

            // A popup reuses the instance already running; otherwise a new base instance is
            // created to hold the first message.
            ActivityInstance activityInstance = isPopup ? ctx.CurrentInstance : base.CreateInstance(ctx);
            
            // The creation trace is written only when information tracing is enabled.
            if(DiagnosticUtility.Runtime.ShouldTraceInformation)
                DiagnosticUtility.Runtime.MessageInstanceCreating(activityInstance);

            if (Instancing == TaskActivityInstancing.MultipleInstancing)
            {
                // Each recipient result gets its own activity instance: for results A, B and C, A
                // goes onto activityInstance and B and C each onto a fresh base.CreateInstance,
                // yet only activityInstance is returned.
                var recipients = task.CalculateRuntimeRecipients(workflowInstance, activityInstance);
                var first = true;
                foreach (RecipientCreationResult recString in recipients)
                {
                    // Since && binds tighter than ||, this reads as first, or a popup whose
                    // instance still has no message instances.
                    if (first || isPopup && activityInstance.MessagesInstances.Count == 0)
                    {
                        task.CreateMessageInstance(workflowInstance, activityInstance, recString);
                        first = false;
                    }
                    else
                    {
                        task.CreateMessageInstance(workflowInstance, base.CreateInstance(ctx), recString);
                    }
                }
            }
            else
            {
                // Single instancing leaves all message instances for the task to create on the one
                // activity instance.
                task.CreateMessageInstances(activityInstance);
            }
            
            return activityInstance;
        }

        ActivityPermissionAccess IActivityAuthorizationExtension.GetPermissionAccess(ActivityInstance activityInstance, int userId, ActivityPermissionAccess permission)
        {
            // no authorization on task activity instance; the task instance authorization logic is used instead
            return permission;
        }

        ActivityPermissionAccess IActivityAuthorizationExtension.GetPermissionAccess(MessageInstance messageInstance, int userId, ActivityPermissionAccess permission)
        {
            TaskInstance taskInstance = messageInstance as TaskInstance;
            // A queued task that nobody has fetched yet has FetchedById missing or zero. Until
            // then, access is cut down to Read whatever was requested.
            if (taskInstance != null && taskInstance.IsQueue)
            {
                if (taskInstance.ActivityInstance.FetchedById.GetValueOrDefault() == 0)
                {
                    permission = ActivityPermissionAccess.Read;
                }
            }
            return permission;
        }

        void IActivityAuthorizationExtension.UpdateRoleAssignments(RoleBindingSet roleBindings, ActivityInstance activityInstance)
        {
            // Role assignments follow the default message activity authorization.
            DefaultMessageActivityAuthorization.UpdateRoleAssignments(roleBindings, activityInstance);
        }
    }
}
