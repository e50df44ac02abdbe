/*
 * Defines a blocking, form-based workflow activity that turns itself into a task in a
 * hot-operation solution. On its first execution it evaluates its due-date, subject and effort
 * expressions once. It registers the result with the IHotOperationRuntimeInternal service and
 * leaves the instance Pending; later executions go to the base class. Completion, rollback and
 * saved design edits keep the runtime's view up to date: the completion date is set on completion
 * and cleared on rollback, and the roles are pushed on save. Permission checks for activity
 * instances go to DynamicTaskActivityAuthorization, which limits a user to Read access when a
 * different user has fetched the task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;
using System.Drawing;
using SelleZo.Sequence.HotOperations.Activities.Operations;
using SelleZo.Sequence.HotOperations.ComponentModel;
using RsCategoryAttribute = SelleZo.Sequence.HotOperations.ComponentModel.RsCategoryAttribute;
using RsDescriptionAttribute = SelleZo.Sequence.HotOperations.ComponentModel.RsDescriptionAttribute;
using RsDisplayNameAttribute = SelleZo.Sequence.HotOperations.ComponentModel.RsDisplayNameAttribute;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Operations;

using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.HotOperations.Activities
{
	[Serializable]
	[ActivityMetadata("18c3ff06-781f-4fe2-bfce-c043023c49ad", "DynamicTask")]
	[RsDisplayName("CmDynamicTaskActivityDisplayName")]
	[RsCategory("CmHumanActivitiesSection")]
	[RsDescription("CmDynamicTaskActivityDescription")]
	[ActivityImage("DynamicTaskActivity.png")]
    [ComponentController("SelleZo.Sequence.HotOperations.Client.Controllers.DynamicTaskActivityControllerFactoryBuilder, SelleZo.Sequence.HotOperations.Client, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Client.Controllers.IControllerFactoryBuilder")]
	[Designer("SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormActivityDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
	[Designer("SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormActivityWebDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
	[TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<DynamicTaskActivity>))]
	[ToolboxBitmap(typeof(DynamicTaskActivity), "Toolbox.Bitmaps.DynamicTaskActivity.png")]
	public sealed class DynamicTaskActivity : OperationalActivity, SelleZo.Sequence.Forms.Activities.IFormActivity,
        SelleZo.Sequence.Forms.Core.IFormDefinition, IBlockingActivity, IEntityBoundActivity, ITaskActivity, IActivityAuthorizationExtension
	{
		/// <summary>
		/// Snapshot handed to AddSolutionTask. DueDate, Subject and Effort are evaluated once, in
		/// the constructor, against a runtime expression built for this instance, so later changes
		/// to the activity's expressions don't alter an existing result. The two id properties
		/// instead read through to the live instance.
		/// </summary>
		private class DynamicTaskActivityExecutionResult : IDynamicTaskActivityExecutionResult
		{
			private ActivityInstance activityInstance;

			internal DynamicTaskActivityExecutionResult(ActivityInstance activityInstance)
			{
				var activity = (DynamicTaskActivity)activityInstance.Activity;
				// One runtime expression is shared by all three evaluations, so they all see the
				// same workflow and activity instance.
				var runtime = Expressions.RuntimeExpression.Create(activityInstance.WorkflowInstance, activityInstance);

				this.activityInstance = activityInstance;
				DueDate = EvaluateDueDate(runtime, activity);
				Subject = EvaluateSubject(runtime, activity);
				Effort = EvaluateEffort(runtime, activity);
			}

			/// <summary>
			/// A null or Empty Effort expression yields null (no effort). Otherwise the result is
			/// cast to int?, which matches the int type required by the property's
			/// ExpressionValidation.
			/// </summary>
			private static int? EvaluateEffort(SelleZo.Sequence.Expressions.RuntimeExpression runtime, DynamicTaskActivity activity)
			{
				return activity.Effort != null && activity.Effort != Expressions.SqExpression.Empty
				  ? (int?)activity.Effort.Invoke(runtime)
				  : null;
			}

			/// <summary>
			/// A null or Empty Subject yields null. Otherwise the expression is invoked as a
			/// string; the getter returns the localized expression.
			/// </summary>
			private static string EvaluateSubject(SelleZo.Sequence.Expressions.RuntimeExpression runtime, DynamicTaskActivity activity)
			{
				return activity.Subject != null && activity.Subject != Expressions.SqExpression.Empty
				  ? activity.Subject.Invoke<string>(runtime)
				  : null;
			}

			/// <summary>
			/// Unlike Subject and Effort, there is no null or Empty check here, because
			/// ExpressionValidation marks DueDate as required. The expression value is a count in
			/// DueDateTimeUnit, added to the engine's current time. For example, 2 with Week gives
			/// engine time plus 14 days, and 2 with Month gives engine time plus two calendar
			/// months. A unit not listed in the switch leaves the due date null.
			/// </summary>
			private static DateTime? EvaluateDueDate(Expressions.RuntimeExpression runtime, DynamicTaskActivity activity)
			{
				// The value is unboxed to int whatever the unit, so Month and Year also take whole
				// numbers here.
				var days = (int)activity.DueDate.Invoke(runtime);

				DateTime? result = null;
				switch (activity.DueDateTimeUnit)
				{
					case TimeUnit.Day:
						result = WorkflowRuntime.Engine.GetEngineTime().AddDays(days);
						break;
					case TimeUnit.Week:
						// Weeks have no DateTime helper, so they are converted to days.
						result = WorkflowRuntime.Engine.GetEngineTime().AddDays(days * 7);
						break;
					case TimeUnit.Month:
						result = WorkflowRuntime.Engine.GetEngineTime().AddMonths(days);
						break;
					case TimeUnit.Year:
						result = WorkflowRuntime.Engine.GetEngineTime().AddYears(days);
						break;
					case TimeUnit.Hour:
						result = WorkflowRuntime.Engine.GetEngineTime().AddHours(days);
						break;
				}

				return result;
			}

			public DateTime? DueDate { get; private set; }

			public int? Effort { get; set; }

			public long MasterWorkflowInstanceId => activityInstance.WorkflowInstance.MasterWorkflowInstanceId;

			public int Prioritization { get; private set; }

			public string Subject { get; private set; }

			public long ActivityInstanceId => activityInstance.Id;
		}

		/// <summary>
		/// Roles are kept in the activity's property bag and sent to the runtime each time the edit
		/// context saves (see OnEditContextChangesSaved).
		/// </summary>
		[Editor("SelleZo.Sequence.HotOperations.Design.Web.UI.Editors.DynamicTaskActivityRolesWebUITypeEditor, SelleZo.Sequence.HotOperations.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
		[BasicUIBrowsable(true)]
		[RsDisplayName("CmDynamicTaskActivityRolesDisplayName")]
		[RoleRequiredValidationRule]
		public string[] Roles
		{
			get
			{
				return Get<string[]>(nameof(Roles));
			}
			set
			{
				Set(nameof(Roles), value);
			}
		}

		/// <summary>
		/// The expression must produce an int; EvaluateDueDate reads it as a count of
		/// DueDateTimeUnit units.
		/// </summary>
		[Editor("SelleZo.Sequence.HotOperations.Design.Web.UI.Editors.DynamicTaskActivityWebUITypeEditor, SelleZo.Sequence.HotOperations.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
		[ExpressionValidation(IsRequired = true, ExpectedType = typeof(int))]
		[BasicUIBrowsable(true)]
		[RsDisplayName("CmDynamicTaskActivityDueDateDisplayName")]
		public Expressions.SqExpression DueDate
		{
			get
			{
				return Get<Expressions.SqExpression>(nameof(DueDate));
			}
			set
			{
				Set(nameof(DueDate), value);
			}
		}

		/// <summary>
		/// Optional string-format expression; the getter returns the localized value.
		/// </summary>
		[Editor("SelleZo.Sequence.HotOperations.Design.Web.UI.Editors.DynamicTaskActivityWebUITypeEditor, SelleZo.Sequence.HotOperations.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
		[ExpressionValidation(IsRequired = false)]
		[Expressions.SqExpression(Format = Expressions.SqExpressionFormat.String)]
		[BasicUIBrowsable(true)]
		[RsDisplayName("CmDynamicTaskActivitySubjectDisplayName")]
		[LocalizableMember]
		public Expressions.SqExpression Subject
		{
			get
			{
				return GetLocalized<Expressions.SqExpression>(nameof(Subject));
			}
			set
			{
				Set(nameof(Subject), value);
			}
		}

		/// <summary>
		/// Optional int expression; when it is missing or Empty, the task gets no effort.
		/// </summary>
		[Editor("SelleZo.Sequence.HotOperations.Design.Web.UI.Editors.DynamicTaskActivityWebUITypeEditor, SelleZo.Sequence.HotOperations.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
		[ExpressionValidation(ExpectedType = typeof(int), IsRequired = false)]
		[BasicUIBrowsable(true)]
		[RsDisplayName("CmDynamicTaskActivityEffortDisplayName")]
		public Expressions.SqExpression Effort
		{
			get
			{
				return Get<Expressions.SqExpression>(nameof(Effort));
			}
			set
			{
				Set(nameof(Effort), value);
			}
		}

		/// <summary>
		/// Hidden from the property grid. It picks which DateTime addition EvaluateDueDate applies
		/// to the DueDate count.
		/// </summary>
		[Browsable(false)]
		public TimeUnit DueDateTimeUnit
		{
			get
			{
				return Get<TimeUnit>(nameof(DueDateTimeUnit));
			}
			set
			{
				Set(nameof(DueDateTimeUnit), value);
			}
		}

		/// <summary>
		/// Always null, and CreateDataSource also returns null; data sources come from
		/// DynamicTaskActivityHelper in EnumerateDataSources.
		/// </summary>
		[Browsable(false)]
		[IgnoreValidation]
		public override SelleZo.Sequence.Data.DbDataSourceDefinition DataSource
		{
			get
			{
				return null;
			}
		}

		[Browsable(true)]
		[RsCategory("CmFormCategory")]
		[RsDisplayName("CmFormActivityDataModelDisplayName")]
		[Editor("SelleZo.Sequence.Design.Web.UI.Editors.ActivityEntityDataModelWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
		[BasicUIBrowsable(true)]
		public override SelleZo.Sequence.Data.DataModel DataModel
		{
			get
			{
				return base.DataModel;
			}
		}

		/// <summary>
		/// Created on first access through GetOrCreate, so the getter does not return null and
		/// there is no setter.
		/// </summary>
		[RsCategory("CmFormCategory")]
		[RsDisplayName("CmFormActivityFormTemplateDisplayName")]
		[Editor("SelleZo.Sequence.Design.Web.UI.Editors.ActivityFormTemplateWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
		[BasicUIBrowsable(true)]
		public Forms.Core.FormTemplate FormTemplate
		{
			get
			{
				return GetOrCreate<Forms.Core.FormTemplate>(nameof(FormTemplate));
			}
		}

		public override ActivityView GetView()
		{
			return new DynamicTaskActivityView(this);
		}

		/// <summary>
		/// The handler is attached only while editing inside a WorkflowEditContext; OnEndEdit must
		/// detach it, or saves made after editing ends would still push roles.
		/// </summary>
		protected override void OnBeginEdit()
		{
			var editContext = Context as WorkflowEditContext;
			if (editContext != null)
			{
				editContext.ChangesSaved += OnEditContextChangesSaved;
			}

			base.OnBeginEdit();
		}

		protected override void OnEndEdit()
		{
			var editContext = Context as WorkflowEditContext;
			if (editContext != null)
			{
				editContext.ChangesSaved -= OnEditContextChangesSaved;
			}

			base.OnEndEdit();
		}

		/// <summary>
		/// The runtime is updated only when a completion time is recorded; completion without
		/// CompletedAt still reaches the base class.
		/// </summary>
		protected override void OnInstanceCompleted(ActivityInstanceEventArgs e)
		{
			if (e.ActivityInstance.CompletedAt.HasValue)
			{
				var operationRuntime = Context.Provider.GetService<IHotOperationRuntimeInternal>();
				var solution = e.ActivityInstance.GetHotOperationSolution();
				operationRuntime.UpdateSolutionTaskCompletionDate(solution, e.ActivityInstance.Id, e.ActivityInstance.CompletedAt.Value);
			}

			base.OnInstanceCompleted(e);
		}

		/// <summary>
		/// Entity model: the explicit IEntityBoundActivity and IFormDefinition DataModel members
		/// cast base.DataModel to EntityDataModel.
		/// </summary>
		protected override SelleZo.Sequence.Data.DataModel CreateDataModel()
		{
			return new ActivityEntityDataModel();
		}

		protected override SelleZo.Sequence.Data.DbDataSourceDefinition CreateDataSource()
		{
			return null;
		}

		protected override IEnumerable<SelleZo.Sequence.Data.IPersistenceManager> GetPersistanceManagers()
		{
			return new DynamicTaskActivityHelper(this).GetPersistanceManagers();
		}

		protected override IEnumerable<SelleZo.Sequence.Data.DbDataSourceDefinition> EnumerateDataSources()
		{
			return new DynamicTaskActivityHelper(this);
		}

		/// <summary>
		/// Solution data is removed only when a solution is found for the instance; the base
		/// cleanup always runs afterwards.
		/// </summary>
		protected override void DeleteInstanceData(ActivityInstance activityInstance)
		{
			HotOperationSolution solution;
			if (activityInstance.TryGetHotOperationSolution(out solution))
			{
				solution.DeleteData(activityInstance);
			}
			base.DeleteInstanceData(activityInstance);
		}

		/// <summary>
		/// Sets the completion date to null, so after rolling back to this activity the runtime
		/// again treats its task as open.
		/// </summary>
		protected override void OnInstanceRollbackToSelf(ActivityInstanceEventArgs e)
		{
			var operationRuntime = Context.Provider.GetService<IHotOperationRuntimeInternal>();
			var solution = e.ActivityInstance.GetHotOperationSolution();
			operationRuntime.UpdateSolutionTaskCompletionDate(solution, e.ActivityInstance.Id, null);
			base.OnInstanceRollbackToSelf(e);
		}

		/// <summary>
		/// A Created instance is registered as a solution task and set to Pending, which blocks the
		/// workflow here. Any later status is handled by the base class.
		/// </summary>
		protected override void Execute(ActivityExecutionContext ctx)
		{
			if (ctx.CurrentInstance.Status == ActivityInstanceStatus.Created)
			{
				try
				{
					var workflowRuntime = ctx.WorkflowInstance.Engine.GetService<IHotOperationRuntimeInternal>();
					var executionResult = new DynamicTaskActivityExecutionResult(ctx.CurrentInstance);
					var solution = ctx.CurrentInstance.GetHotOperationSolution();

					workflowRuntime.AddSolutionTask(solution, executionResult);
					ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Pending);
				}
				finally
				{
					// SetModified runs in finally, so the instance is marked modified even when
					// evaluating the expressions or registering the task throws.
					ctx.CurrentInstance.SetModified();
				}
			}
			else
			{
				base.Execute(ctx);
			}
		}

		/// <summary>
		/// A DynamicTaskActivityExecutor is returned only when the argument is an ActivityInstance
		/// and T can hold that executor type; every other request falls back to the base class.
		/// </summary>
		protected override T GetExecutor<T>(object instance)
		{
			var activityInstance = instance as ActivityInstance;
			if (activityInstance != null && typeof(T).IsAssignableFrom(typeof(DynamicTaskActivityExecutor)))
			{
				return (T)(object)new DynamicTaskActivityExecutor(activityInstance);
			}

			return base.GetExecutor<T>(instance);
		}

		/// <summary>
		/// A null Roles value is sent as an empty array, so the runtime always gets a collection
		/// keyed by this activity's Id.
		/// </summary>
		private void OnEditContextChangesSaved(object sender, WorkflowEditContextChangesSavedEventArgs e)
		{
			var context = (WorkflowEditContext)sender;
			context.Provider.GetService<IHotOperationRuntimeInternal>().UpdateDynamicTaskRoles(Id, Roles ?? new string[0]);
		}

		/// <summary>
		/// The cast holds for the model this class creates, since CreateDataModel returns an
		/// ActivityEntityDataModel.
		/// </summary>
		SelleZo.Sequence.Data.EntityDataModel IEntityBoundActivity.DataModel => (SelleZo.Sequence.Data.EntityDataModel)base.DataModel;

		/// <summary>
		/// <see cref="SelleZo.Sequence.Forms.Core.IFormDefinition.DataModel"/>
		/// </summary>
		SelleZo.Sequence.Data.EntityDataModel Forms.Core.IFormDefinition.DataModel => (SelleZo.Sequence.Data.EntityDataModel)base.DataModel;

		/// <summary>
		/// <see cref="SelleZo.Sequence.Forms.Core.IFormDefinition.Id"/>
		/// </summary>
		Guid Forms.Core.IFormDefinition.Id => Id;

		/// <summary>
		/// <see cref="SelleZo.Sequence.Forms.Core.IFormDefinition.Template"/>
		/// </summary>
		Forms.Core.IFormTemplate Forms.Core.IFormDefinition.Template => FormTemplate;

		/// <summary>
		/// Always blocking; assigned values are ignored.
		/// </summary>
		bool IBlockingActivity.IsBlocking
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		Guid IEntityBoundActivity.Id => Id;

		ActivityPermissionAccess IActivityAuthorizationExtension.GetPermissionAccess(ActivityInstance activityInstance, int userId, ActivityPermissionAccess permission)
		{
			return DynamicTaskActivityAuthorization.GetPermissionAccess(activityInstance, userId, permission);
		}

		/// <summary>
		/// Message instances get no task-fetch check; the permission is returned unchanged.
		/// </summary>
		ActivityPermissionAccess IActivityAuthorizationExtension.GetPermissionAccess(Messaging.MessageInstance messageInstance, int userId, ActivityPermissionAccess permission)
		{
			return permission;
		}

		/// <summary>
		/// Role assignments are left unchanged.
		/// </summary>
		void IActivityAuthorizationExtension.UpdateRoleAssignments(RoleBindingSet roleBindings, ActivityInstance activityInstance)
		{
		}
	}
}
