/*
 * Defines the abstract authorization context that answers, for one user and one workflow instance,
 * which actions are allowed and what permission level applies to an activity or a message. Create
 * obtains a context from the workflow instance, and each context carries the user's delegation
 * state for the workflow's space. CanStart and the activity and message permission methods first
 * apply shared limits: unrestricted security contexts, delegation rights, finished workflows,
 * completed activities and recipient-only resubmit. They then hand off to the organization-based
 * or role-based start check, or to the activity's authorization extension.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Security
{
	public abstract class WorkflowAuthorizationContext
	{
		private UserWorkflowDelegationState delegationState;
		private readonly int userId;
		private readonly WorkflowInstance workflowInstance;

		protected WorkflowAuthorizationContext(WorkflowInstance workflowInstance, int userId)
		{
			this.workflowInstance = workflowInstance;
			this.userId = userId;
			// The current user is passed as a lambda, so the engine is queried only when the
			// delegation state invokes it.
			this.delegationState = new UserWorkflowDelegationState(() => workflowInstance.Engine.GetCurrentUser(), userId, workflowInstance.Workflow.Space.Id, workflowInstance.Engine);
		}

		public int UserId
		{
			get { return this.userId; }
		}

		protected WorkflowInstance WorkflowInstance
		{
			get { return this.workflowInstance; }
		}

		protected DelegationRights DelegationRights { get { return delegationState.DelegationRights; } }
		protected bool InDelegation { get { return delegationState.InDelegation; } }

		public abstract ActivityPermissionAccess PermissionAccess { get; }

		public abstract bool CheckAccess(AuthorizedActionQualifiedName actionQualifiedName);

		public abstract bool CheckAccess(AuthorizedActionQualifiedName actionQualifiedName, ActivityInstance activityInstance);

		public abstract void VerifyAccess(AuthorizedActionQualifiedName actionQualifiedName);

		public static WorkflowAuthorizationContext Create(WorkflowInstance workflowInstance)
		{
			// The user id comes from the engine's GetCurrentUserWithCheck before the instance
			// builds the context.
			return Create(workflowInstance, workflowInstance.Engine.GetCurrentUserWithCheck().UserId);
		}

		public static WorkflowAuthorizationContext Create(WorkflowInstance workflowInstance, int userId)
		{
			Guard.ArgumentNotNull("workflowInstance", workflowInstance);
			return workflowInstance.GetWorkflowAuthorizationContextInternal(userId);
		}

		public abstract bool CanDelete { get; }

		public abstract bool CanAbort { get; }

		public abstract bool CanRollback { get; }

		public abstract WorkflowSpaceAuthorizationMode AuthorizationMode { get; }

		internal static bool CanStart(IWorkflowEngine engine, Workflow workflow, int userId)
		{
			// An unrestricted security context skips the delegation and space checks entirely.
			if (SecurityContext.Current.Unrestricted)
				return true;

			var delegationState = new UserWorkflowDelegationState(() => engine.GetCurrentUser(), userId, workflow.Space.Id, engine);
			// A delegated user may start a workflow only with AllowProcessAndInstance rights; any
			// other rights return false before the space's authorization mode is consulted.
			if (delegationState.InDelegation)
			{
				if (delegationState.DelegationRights != DelegationRights.AllowProcessAndInstance)
				{
					return false;
				}
			}

			// OrganizationBased spaces use the organization-based check, and every other mode uses the
			// role-based check.
			if (workflow.Space.Authorization.AuthorizationMode == WorkflowSpaceAuthorizationMode.OrganizationBased)
			{
				return OrganizationBasedWorkflowAuthorizationContext.CanStartImplementation(engine, workflow, userId);
			}

			// Role based
			return RoleBasedWorkflowAuthorizationContext.CanStartImplementation(engine, workflow, userId);
		}

		internal abstract ActivityPermissionAccess GetNativeActivityPermissionAccess(ActivityInstance activityInstance);

		internal virtual ActivityPermissionAccess GetActivityPermissionAccess(ActivityInstance activityInstance)
		{
			ActivityPermissionAccess result = GetNativeActivityPermissionAccess(activityInstance);
			// None is returned at once, so the activity's extension is never asked about it.
			if (result == ActivityPermissionAccess.None)
			{
				return result;
			}
			else if (result > ActivityPermissionAccess.Read)
			{
				// The > comparison relies on the enum's numeric order. Any level above Read on a
				// completed or aborted workflow is returned as Read without consulting the
				// extension; for example, Resubmit on an aborted workflow becomes Read.
				if (this.WorkflowInstance.Status == WorkflowInstanceStatus.Completed || this.WorkflowInstance.Status == WorkflowInstanceStatus.Aborted)
				{
					return ActivityPermissionAccess.Read;
				}
			}

			// On a workflow that is neither completed nor aborted, Resubmit on a completed
			// activity also drops to Read.
			if (result == ActivityPermissionAccess.Resubmit && activityInstance.Status == ActivityInstanceStatus.Completed)
			{
				return ActivityPermissionAccess.Read;
			}

			var extension = activityInstance.Activity as IActivityAuthorizationExtension;
			if (extension != null)
			{
				// The extension receives the level computed so far and may replace it.
				result = extension.GetPermissionAccess(activityInstance, this.UserId, result);
			}

			return result;
		}

		internal virtual ActivityPermissionAccess GetMessagePermissionAccess(MessageInstance messageInstance)
		{
			ActivityInstance activityInstance = messageInstance.ActivityInstance;

			var result = this.GetActivityPermissionAccess(activityInstance);

			// The branches are exclusive. Resubmit for a user other than the recipient becomes
			// Read without the message-level extension, while Resubmit for the recipient goes on
			// to the securable-item check.
			if (result == ActivityPermissionAccess.None)
			{
				return result;
			}
			else if (result == ActivityPermissionAccess.Resubmit && messageInstance.ToId != this.UserId)
			{
				// Resubmit actions are allowed to the message recipient only
				result = ActivityPermissionAccess.Read;
			}
			else if ((activityInstance.Activity is ISecurableItem) && IsCheckPermissionRequired() && result > ActivityPermissionAccess.Read)
			{
				// Reset Process Processing to the Message level
				var extension = activityInstance.Activity as IActivityAuthorizationExtension;
				if (extension != null)
				{
					result = extension.GetPermissionAccess(messageInstance, this.UserId, result);
				}
			}

			return result;
		}

		internal bool IsCheckPermissionRequired()
		{
			var context = SecurityContext.Current;
			// Returns false only when a current context exists and is unrestricted; a null context
			// still requires checks.
			if (context != null && context.Unrestricted)
				return false;
			return true;
		}
	}
}
