/*
 * Adds a one-click action to task activities. GetExecutor pairs the configured action with one
 * shared handler. The handler's policy admits users with Resubmit access or who can fetch the
 * task. Invoke fetches the task when allowed, applies the action's assignments to a fresh data
 * manager, and submits it with the task and activity forced closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Resources;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Forms.Activities
{
	[Serializable]
	[SelleZo.Sequence.ComponentModel.ComponentController("SelleZo.Sequence.Client.Controllers.Extensions.TaskOneClickActionControllerFactoryBinding", "SelleZo.Sequence.Client.Controllers.IControllerFactoryBinding")]
	[WorkflowElementExtension("78fde5d2-8796-490b-b37e-6ccec4990352", DisplayName = "One Click Action")]
	public class TaskActivityOneClickActionExtension : ActivityOneClickActionExtension<TaskActivity>
	{
		protected override OneClickActionExecutor GetExecutor(object instance)
		{
			OneClickAction oneClickAction = OneClickAction;
			// With no action configured there is nothing to run, and the caller receives no
			// executor.
			if (oneClickAction == null)
				return null;
			return new OneClickActionExecutor(instance, oneClickAction, TaskActivityOneClickActionHandler.Instance);
		}

		private class TaskActivityOneClickActionHandler : OneClickActionHandler
		{
			private TaskActivityOneClickActionHandler()
			{
				IList<IOperationPolicy> policies = new List<IOperationPolicy>(new IOperationPolicy[]
				{
					new OneClickActionOperationPolicy()
				});
				this.policies = new List<IOperationPolicy>(policies).AsReadOnly();
			}

			public override ReadOnlyCollection<IOperationPolicy> Policies
			{
				get { return policies; }
			}

			private readonly ReadOnlyCollection<IOperationPolicy> policies;
			private static readonly TaskActivityOneClickActionHandler instance = new TaskActivityOneClickActionHandler();
			internal static TaskActivityOneClickActionHandler Instance
			{
				get { return instance; }
			}

			protected override void Invoke(OneClickActionContext operationContext)
			{
				TaskInstance instance = (TaskInstance)operationContext.Instance;
				TaskExecutor taskExecutor = new TaskExecutor(instance);
				// Fetch runs only when its own operation checks pass; otherwise the task's data is
				// edited as it stands.
				if (taskExecutor.CanFetch())
				{
					taskExecutor.Fetch();
				}

				DataContextManager dataManager = taskExecutor.CreateDataManager();
				using (AssignContext context = new AssignContext(RuntimeExpression.Create(instance),
					new EntityPropertyAssignOperationContext(dataManager)))
				{
					// The assignments write through the entity-property assign context into
					// dataManager, which is only submitted by SubmitChanges below, after the
					// assign context is disposed.
					operationContext.Command.Assignments.Invoke(context, true);
				}

				// Both flags are true, and this overload also uses forceCloseActivity as
				// forceRedirect, so closing the task, closing the activity and redirecting are all
				// forced.
				taskExecutor.SubmitChanges(dataManager, true, true);
			}

			#region OneClickActionOperationPolicy class

			private class OneClickActionOperationPolicy : IOperationPolicy
			{
				/// <summary>
				/// Grants access when the task's permission is at least Resubmit. Below that,
				/// access depends on whether a freshly loaded executor for the same task id can
				/// fetch it. An exception already passed in makes the result false whatever the
				/// permission.
				/// </summary>
				public bool CheckAccess(OperationContext operationContext, ref Exception exception)
				{
					TaskInstance instance = (TaskInstance)((OneClickActionContext)operationContext).Instance;

					// If user does not have access to instance, check if task instance exists or is assigned into current user inbox.
					if (instance.GetPermissionAccess() < ActivityPermissionAccess.Resubmit)
					{
						if (instance != null)
						{
							// GetExecutor reloads the task by id and throws if it no longer exists
							// or has no activity instance.
							TaskExecutor taskExecutor = TaskExecutor.GetExecutor(instance.Id);
							if (taskExecutor.CanFetch())
							{
								return true;
							}
						}

						ResourceManager resourceManager = instance.ActivityInstance.WorkflowInstance.Engine.GetServiceWithCheck<IResourceManagerProvider>().GetGlobalResourceManager();
						exception = new System.UnauthorizedAccessException(resourceManager.GetString("ItemDoesNotExist"));
					}

					return (exception == null);
				}
			}
			#endregion
		}
	}
}
