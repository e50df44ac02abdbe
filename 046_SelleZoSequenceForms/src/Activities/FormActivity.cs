/*
 * Defines the form activity, a blocking human step whose data lives in an ActivityEntityDataModel
 * and whose layout comes from a FormTemplate and a Tabs collection. At run time it hands out a
 * FormActivityExecutor for instance-bound executor requests, a FormActivityView for display, and a
 * FormActivityHelper for data sources and persistence managers. Execute parks a new instance in
 * Pending, so the workflow waits for the submit. The explicit interface members expose the same
 * model and Id, pass permissions through unchanged and hand role assignment to
 * DefaultFormActivityAuthorization.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Forms.ComponentModel;
using SelleZo.Sequence.ComponentModel;
using RsCategoryAttribute = SelleZo.Sequence.Forms.ComponentModel.RsCategoryAttribute;
using RsDescriptionAttribute = SelleZo.Sequence.Forms.ComponentModel.RsDescriptionAttribute;
using RsDisplayNameAttribute = SelleZo.Sequence.Forms.ComponentModel.RsDisplayNameAttribute;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Activities
{
    /// <summary>
    /// Designers, the debugging provider and the controller are bound by assembly-qualified name
    /// strings, so renaming or moving those types fails only when they are resolved at run time,
    /// not at compile time.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{9fea2829-1398-4c3e-97e2-f48fbdcdb532}")]
    [DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.FormActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [RsDisplayName("CmFormActivityDisplayName")]
    [RsCategory("CmHumanActivitiesSection")]
    [RsDescription("CmFormActivityDescription")]
    [ActivityImage("Form.png")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormActivityDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
    [Designer("SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormActivityWebDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    [TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<FormActivity>))]
    [ToolboxBitmap(typeof(FormActivity), "Toolbox.Bitmaps.FormActivity.bmp")]
    [ComponentController(typeof(SelleZo.Sequence.Forms.Client.Controllers.FormActivityControllerFactoryBuilder), typeof(SelleZo.Sequence.Client.Controllers.IControllerFactoryBuilder))]
    public class FormActivity : SelleZo.Sequence.Activities.OperationalActivity, IBlockingActivity, IFormActivity, SelleZo.Sequence.Forms.Core.IFormDefinition, IEntityBoundActivity, IActivityAuthorizationExtension
    {
        public FormActivity()
            : base()
        {

        }

        /// <summary>
        /// Together with CreateDataSource returning null, the form has no database data source of
        /// its own; its data sources are enumerated through FormActivityHelper instead.
        /// </summary>
        [Browsable(false)]
        [IgnoreValidation()]
        public override SelleZo.Sequence.Data.DbDataSourceDefinition DataSource
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Overridden only to attach designer metadata; ValidationOrder(1) puts the data model
        /// ahead of FormTemplate, which has order 2.
        /// </summary>
        [Browsable(true)]
        [RsCategory("CmFormCategory")]
        [RsDisplayName("CmFormActivityDataModelDisplayName")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.ActivityEntityDataModelWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebUITypeEditor))]
        [ValidationOrder(1)]        
        [BasicUIBrowsable(true)]
        public override SelleZo.Sequence.Data.DataModel DataModel
        {
            get
            {
                return base.DataModel;
            }
        }

        [RsCategory("CmFormCategory")]
        [RsDisplayName("CmFormActivityFormTemplateDisplayName")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.ActivityFormTemplateWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebUITypeEditor))]
        [ValidationOrder(2)]
        [BasicUIBrowsable(true)]
        public virtual FormTemplate FormTemplate
        {
            get
            {
                return GetOrCreate<FormTemplate>("FormTemplate");
            }
        }


        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.FormActivityTabsWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebUITypeEditor))]
        [RsCategory("CmFormCategory")]
        [RsDisplayName("CmFormActivityTabsDisplayName")]
        [BasicUIBrowsable(true)]
        public virtual ActivityReferenceCollection Tabs
        {
            get
            {
                return GetOrCreate<ActivityReferenceCollection>("Tabs");
            }
        }

        public override ActivityView GetView()
        {
            // The view's data context comes from a FormActivityDataContextManager built over this
            // form's data model.
            return new FormActivityView(this);
        }

        /// <summary>
        /// The first call only moves a created instance to Pending, so the workflow waits for the
        /// form to be submitted; later calls (the submit) reach the base execution.
        /// </summary>
        protected override void Execute(ActivityExecutionContext ctx)
        {
            if (ctx.CurrentInstance.Status == ActivityInstanceStatus.Created)
            {
                ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Pending);
                return;
            }

            base.Execute(ctx);
        }

        protected override SelleZo.Sequence.Data.DataModel CreateDataModel()
        {
            // The IFormDefinition and IEntityBoundActivity DataModel getters cast DataModel to
            // EntityDataModel and throw InvalidCastException if it holds anything else.
            return new ActivityEntityDataModel();
        }

        protected override SelleZo.Sequence.Data.DbDataSourceDefinition CreateDataSource()
        {
            return null;
        }

        protected override T GetExecutor<T>(object instance)
        {
            ActivityInstance activityInstance = instance as ActivityInstance;

            // A FormActivityExecutor is served only when the argument is an ActivityInstance and T
            // can take a FormActivityExecutor, for example IEntityBoundActivityExecutor or
            // ActivityExecutor<FormActivity>. A null or non-instance argument, or any other T,
            // goes to the base.
            if (activityInstance != null && typeof(T).IsAssignableFrom(typeof(FormActivityExecutor)))
            {
                // The cast through object is needed because C# cannot convert FormActivityExecutor
                // to an unconstrained T directly.
                return (T)(object)new FormActivityExecutor(activityInstance);
            }

            return base.GetExecutor<T>(instance);
        }

        protected override IEnumerable<SelleZo.Sequence.Data.IPersistenceManager> GetPersistanceManagers()
        {
            // Each call builds a new helper. The helper obtains its persistence managers from an
            // EntityBoundActivityPersistenceManagerProvider over this activity.
            return new FormActivityHelper(this).GetPersistanceManagers();
        }

        protected override IEnumerable<SelleZo.Sequence.Data.DbDataSourceDefinition> EnumerateDataSources()
        {
            // The helper itself serves as the enumerable of data sources.
            return new FormActivityHelper(this);
        }

        #region IBlockingActivity Members

        bool IBlockingActivity.IsBlocking
        {
            get
            {
                // A form always blocks the workflow; the setter discards assignments, so this
                // cannot be switched off.
                return true;
            }
            set
            {
            }
        }

        #endregion

        #region IFormDefinition Members

        IFormTemplate IFormDefinition.Template
        {
            get { return this.FormTemplate; }
        }

        SelleZo.Sequence.Data.EntityDataModel IFormDefinition.DataModel
        {
            get { return (SelleZo.Sequence.Data.EntityDataModel)this.DataModel; }
        }

        #endregion

        #region IEntityBoundActivity Members

        SelleZo.Sequence.Data.EntityDataModel IEntityBoundActivity.DataModel
        {
            get { return (SelleZo.Sequence.Data.EntityDataModel)this.DataModel; }
        }

        #endregion

        #region IActivityAuthorizationExtension Members

        SelleZo.Sequence.Security.ActivityPermissionAccess IActivityAuthorizationExtension.GetPermissionAccess(ActivityInstance activityInstance, int userId, SelleZo.Sequence.Security.ActivityPermissionAccess permission)
        {
            // The requested permission is returned unchanged for both activity and message
            // instances; only role assignment has form-specific handling.
            return permission;
        }

        SelleZo.Sequence.Security.ActivityPermissionAccess IActivityAuthorizationExtension.GetPermissionAccess(SelleZo.Sequence.Messaging.MessageInstance messageInstance, int userId, SelleZo.Sequence.Security.ActivityPermissionAccess permission)
        {
            return permission;
        }

        void IActivityAuthorizationExtension.UpdateRoleAssignments(RoleBindingSet roleBindings, ActivityInstance activityInstance)
        {
            DefaultFormActivityAuthorization.UpdateRoleAssignments(roleBindings, activityInstance);
        }

        #endregion

        #region IActivity Members

        Guid IFormDefinition.Id
        {
            get { return Id; }
        }

        Guid IEntityBoundActivity.Id
        {
            get { return Id; }
        }

        #endregion
    }
}
