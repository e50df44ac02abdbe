using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Forms = SelleZo.Sequence.Forms;
using Globalization = SelleZo.Sequence.Globalization;
using Messaging = SelleZo.Sequence.Messaging;
using Metadata = SelleZo.Sequence.Metadata;
using System.Linq;
using System.ComponentModel.Design;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics.ComponentModel;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Instrumentation;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Metadata;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Implements its interfaces explicitly, so Form, Message and GetFormDataSource are reached
	/// only through those interfaces. Message is the Task itself.
	/// </summary>
	[Serializable]
	[ActivityMetadata("{7bc85963-e107-4da7-971a-d5f1b83eb91d}")]
	[DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.TaskActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	[RsDisplayName("CmTaskActivityDisplayName")]
	[RsCategory("CmHumanActivitiesSection")]
	[ActivityImage("TaskOld.png")]
	[ValidationProvider(typeof(TaskActivityValidationProvider))]
	[ToolboxBitmap(typeof(TaskActivity), "Toolbox.Bitmaps.TaskActivity.bmp")]
	[ToolboxItem(false)]
	[ComponentController("SelleZo.Sequence.Client.Controllers.TaskActivityControllerFactoryBuilder",
	 "SelleZo.Sequence.Client.Controllers.IControllerFactoryBuilder")]
	public sealed class TaskActivity : FormActivity, IMessageActivity, IFormActivity, ITaskActivity, IActivityAuthorizationExtension
	{
		public TaskActivity()
		{
		}

		[Editor("SelleZo.Sequence.Design.Web.UI.Editors.TaskActivityInstancingWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
		[RsCategory("CmActivityBehaviorCategory")]
		[RsDisplayName("CmTaskActivityInstancing")]
		public TaskActivityInstancing Instancing
		{
			get
			{
				// Queue recipients override the stored value. A queued task always reports single
				// instancing, so it is never split per recipient.
				if (Task.Recipients.HasQueue)
				{
					return TaskActivityInstancing.SingleInstancing;
				}

				return Get<TaskActivityInstancing>("Instancing");
			}

			set
			{
				Set("Instancing", value);
			}
		}

		[RsDisplayName("CmTaskActivityTask")]
		[BasicUIBrowsable(true)]
		public Task Task
		{
			get 
			{
				// The Task is held in the activity's stored properties under "Task".
				return GetOrCreate<Task>("Task"); 
			}
		}

		public override ActivityView GetView()
		{
			return new TaskActivityView(this);
		}

		protected override void OnExecuting(ActivityExecutingEventArgs e)
		{
			base.OnExecuting(e);

			// Splitting happens only when the engine hands over exactly one instance still
			// Created; popup tasks are split later, when the popup message arrives.
			if (e.Instances.Count == 1)
			{
				ActivityInstance activityInstance = e.Instances[0];
				if (activityInstance.Status == ActivityInstanceStatus.Created && Instancing == TaskActivityInstancing.MultipleInstancing && !Task.Popup)
				{
					// With runtime recipients R1, R2 and R3, R1 reuses the instance handed over by
					// the engine. R2 and R3 each get a fresh instance from CreateInstance, giving
					// three instances with one message each.
					var first = true;
					foreach (RecipientCreationResult recipient in
						 Task.CalculateRuntimeRecipients(e.WorkflowInstance, null, null))
					{
						if (first)
						{
							Task.CreateMessageInstance(e.WorkflowInstance, activityInstance, recipient);
							first = false;
						}
						else
						{
							Task.CreateMessageInstance(e.WorkflowInstance, CreateInstance(e.Context), recipient);
						}
					}
				}
			}
		}

		protected override void Execute(ActivityExecutionContext ctx)
		{
			// The first call only moves the instance from Created to Pending; later calls carry
			// input data and dispatch on its type.
			if (ctx.CurrentInstance.Status == ActivityInstanceStatus.Created)
			{
				ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Pending);
			}
			else
			{
				var arg = ctx.InputData;

				// Form update from a recipient. The data is written first, then tasks are
				// completed or saved, then the activity instance may be completed.
				if (arg is TaskActivityDataSourceUpdateArguments)
				{
					ActivityInstance activityInstance = ctx.CurrentInstance;
					try
					{
						var args = (TaskActivityDataSourceUpdateArguments)arg;
						TaskInstance taskInstance = args.TaskInstance;
						if (taskInstance == null)
						{
							// A missing task instance throws here. The finally block still marks
							// the activity instance modified.
							throw ThrowUtil.TaskActivityExecuteRequiredTaskInstance();
						}

						new TaskActivityDataSource(activityInstance, taskInstance, AttachmentsManager.Create(this.Context)).UpdateInternal(args.Data);

						// Every message instance is cast to TaskInstance. Open ones are completed,
						// and among those already completed only the submitted task is saved, so
						// its new data is stored.
						if (args.SetAllTasskCompleted)
						{
							// Works on a copy of the message list while tasks are completed inside
							// the loop.
							IList<MessageInstance> tasks = activityInstance.MessagesInstances.ToList();
							foreach (var task in tasks)
							{
								taskInstance = (TaskInstance)task;
								if (!taskInstance.IsCompleted)
								{
									taskInstance.Complete();
								}
								else if (task.Id == args.TaskInstance.Id)
								{
									taskInstance.Save();
								}
							}
						}
						else if (args.SetTaskCompleted && !taskInstance.IsCompleted)
						{
							taskInstance.Complete();
						}
						else
						{
							taskInstance.Save();
						}

						// The instance is completed only from Pending, so a repeated SetCompleted on
						// a finished instance changes nothing.
						if (args.SetCompleted && activityInstance.Status == ActivityInstanceStatus.Pending)
						{
							activityInstance.SetStatus(ActivityInstanceStatus.Completed);
						}
					}
					finally
					{
						activityInstance.SetModified();
					}

				}
				else if (arg is TaskActivityFetchReturnArguments)
				{
					TaskActivityFetchReturnArguments fetchReturnArgs = (TaskActivityFetchReturnArguments) arg;
					ActivityInstance activityInstance = ctx.CurrentInstance;

					try
					{
						// Fetch and return are ignored once the instance is Completed, but it is
						// still marked modified.
						if (activityInstance.Status != ActivityInstanceStatus.Completed)
						{
							TaskInstance taskInstance = fetchReturnArgs.TaskInstance;
							// Fetch true claims the task and false returns it. Nothing happens on
							// a Completed instance.
							if (fetchReturnArgs.Fetch)
							{
								taskInstance.Fetch();
							}
							else
							{
								taskInstance.Return();
							}
						}
					}
					finally
					{
						activityInstance.SetModified();
					}

				}
				else if (arg is MessageSendPopupMessageArguments)
				{
					MessageSendPopupMessageArguments inputData = (MessageSendPopupMessageArguments) arg;
					WorkflowInstance instance = ctx.WorkflowInstance;
					ActivityInstance activityInstance = ctx.CurrentInstance;

					Message message = inputData.Message;

					// Recipients are computed now, when the popup message arrives. The current
					// instance takes the first recipient only if it has no messages yet; otherwise
					// every recipient, including the first, gets a new instance. Example: one
					// existing message and two recipients gives two new instances.
					if (Instancing == TaskActivityInstancing.MultipleInstancing)
					{
						HashSet<RecipientCreationResult> recipients =
							message.CalculateRuntimeRecipients(instance, activityInstance, null);
						var index = 0;
						foreach (RecipientCreationResult recipient in recipients)
						{
							if (index == 0 && activityInstance.MessagesInstances.Count == 0)
							{
								message.CreateMessageInstance(instance, activityInstance, recipient);
							}
							else
							{
								ActivityInstance newInstance = CreateInstance(ctx);
								message.CreateMessageInstance(instance, newInstance, recipient);
							}

							index++;
						}
					}
					else
					{
						// Single instancing puts all messages on the current instance.
						message.CreateMessageInstances(activityInstance);
					}
				}
				else if (arg is SubWorkflowActivityOutputDataSourceUpdateArguments)
				{
					ActivityInstance subWorkflowInstance = ctx.CurrentInstance;
					try
					{
						SubWorkflowActivityOutputDataSourceUpdateArguments args = (SubWorkflowActivityOutputDataSourceUpdateArguments)arg;
						FormInstance formInstance = args.Data;
						// The same FormInstance is reused for each task, with row 0 rewritten
						// first. A task with no data key inserts a new row; otherwise it updates
						// the row keyed by its DataKeyValue.
						foreach (TaskInstance taskInstance in subWorkflowInstance.MessagesInstances.OfType<TaskInstance>())
						{
							if (taskInstance.DataKeyValue == null)
							{
								formInstance.Rows[0].UniqueDataKey = null;
								formInstance.Rows[0].ActionType = FormInstanceRowActionType.Insert;
							}
							else
							{
								formInstance.Rows[0].UniqueDataKey = taskInstance.DataKeyValue;
								formInstance.Rows[0].ActionType = FormInstanceRowActionType.Update;
							}

							new TaskActivityDataSourceUpdateArguments(taskInstance, args.Data);

							new TaskActivityDataSource(subWorkflowInstance, taskInstance, AttachmentsManager.Create(this.Context)).UpdateInternal(formInstance);

							taskInstance.Save();
						}
					}
					finally
					{
						subWorkflowInstance.SetModified();
					}
				}
			}
		}

		protected override void CreateMessageInstances(ActivityInstance activityInstance)
		{
			// Under multiple instancing, messages are created per recipient in OnExecuting or in
			// the popup branch, so the base call is skipped.
			if (Instancing == TaskActivityInstancing.SingleInstancing)
			{
				base.CreateMessageInstances(activityInstance);
			}
		}

		[Required]
		Forms::Form IFormActivity.Form
		{
			get
			{
				return Form;
			}
		}

		Forms::FormDataSource IFormActivity.GetFormDataSource(params Object[] args)
		{
			// Exactly one TaskInstance gives a task data source, and exactly one ActivityInstance
			// gives a form activity data source. Any other arguments, including none or several,
			// return null.
			if (args.Length == 1 && args[0] is TaskInstance)
			{
				return new TaskActivityDataSource((TaskInstance)args[0]);
			}
			if (args.Length == 1 && args[0] is ActivityInstance)
			{
				return new FormActivityDataSource((ActivityInstance)args[0]);
			}

			return null;
		}

		[Required]
		Message IMessageActivity.Message
		{
			get
			{
				return Task;
			}
		}

		ActivityPermissionAccess IActivityAuthorizationExtension.GetPermissionAccess(ActivityInstance activityInstance, int userId, ActivityPermissionAccess permission)
		{
			// Permissions on the activity instance pass through unchanged.
			return permission;
		}

		ActivityPermissionAccess IActivityAuthorizationExtension.GetPermissionAccess(MessageInstance messageInstance, int userId, ActivityPermissionAccess permission)
		{
			var task = messageInstance as TaskInstance;
			if (task != null && task.IsQueue)
			{
				// A null or zero FetchedById counts as not fetched. Until someone fetches a queued
				// task, every requested permission is lowered to Read; after the fetch the
				// requested permission is kept.
				bool isFetched = (task.ActivityInstance.FetchedById ?? 0) != 0;
				if (!isFetched)
				{
					permission = ActivityPermissionAccess.Read;
				}
			}
			return permission;
		}

		void IActivityAuthorizationExtension.UpdateRoleAssignments(RoleBindingSet roleBindings, ActivityInstance activityInstance)
		{
			DefaultMessageActivityAuthorization.UpdateRoleAssignments(roleBindings, activityInstance);
		}
	}
}
