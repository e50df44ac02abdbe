/*
 * Decides what one user may do on one workflow instance when its space uses role-based
 * authorization. On first use, each check builds a resource authorization context for the instance
 * and user. That context's state holds role assignments gathered from delegation and from each
 * authorization-extension or enabled message activity instance, and the resource authorization
 * manager answers against it. The context and the per-activity permission cache last until the
 * instance raises Executed, which drops both so the next check rebuilds them. Completed and
 * Aborted instances are limited to viewing, viewing comments or questions, and sharing.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Security
{
	internal sealed class RoleBasedWorkflowAuthorizationContext: WorkflowAuthorizationContext
	{
		#region Private Fields

		private readonly WorkflowInstance workflowInstance;
		private readonly UserPrincipal user;
		private readonly AccessControlModule module;
		private readonly ResourceAuthorizationManager authorizationManager;

		private ResourceAuthorizationContext authorizationContext;
		/// <summary>
		/// Caches GetNativeActivityPermissionAccess results by activity instance id; it is cleared
		/// together with authorizationContext whenever the instance executes.
		/// </summary>
		private readonly Dictionary<long, ActivityPermissionAccess> activityInstancePermissionTable = new Dictionary<long, ActivityPermissionAccess>();

		#endregion

		#region Internal CTOR

		internal RoleBasedWorkflowAuthorizationContext(WorkflowInstance workflowInstance, int userId) :
			base(workflowInstance, userId)
		{
			this.workflowInstance = workflowInstance;

			IWorkflowEngine engine = workflowInstance.Engine;
			IAccessControlService aclService = engine.GetServiceWithCheck<IAccessControlService>();
			this.module = aclService.GetWorkflowModule();
			this.user = GetPrincipal(userId, engine);
			this.authorizationManager = module.GetResourceAuthorizationManager();

			// This subscription is what invalidates the cached context and permission table;
			// without it, checks would keep answering from role assignments computed before the
			// workflow moved on.
			this.workflowInstance.Executed += OnWorkflowInstanceExecuted;
		}

		#endregion

		#region Public Methods and Properties

		public override bool CanAbort
		{
			get
			{
				return CheckAccess(WorkflowRuntimeAuthorizedActions.AbortInstance);
			}
		}

		public override bool CanDelete
		{
			get
			{
				return CheckAccess(WorkflowRuntimeAuthorizedActions.DeleteInstance);
			}
		}

		public override bool CanRollback
		{
			get
			{
				return CheckAccess(WorkflowRuntimeAuthorizedActions.RollbackInstance);
			}
		}

		public override ActivityPermissionAccess PermissionAccess
		{
			get
			{
				// When permission checks are off the user gets FullControl at once, before the
				// delegation and finished-status downgrades below are applied.
				if (IsCheckPermissionRequired() == false)
				{
					return ActivityPermissionAccess.FullControl;
				}

				// A delegate with no delegation rights in this space gets nothing, even if the
				// role checks would grant access.
				if (InDelegation)
				{
					if (DelegationRights == DelegationRights.None)
					{
						return ActivityPermissionAccess.None;
					}
				}

				// Takes the highest of three grants in order: ModifyInstance gives FullControl,
				// else StartInstance gives Resubmit, else ViewInstance gives Read; with none of
				// them the result stays None.
				ActivityPermissionAccess permissionAccess = ActivityPermissionAccess.None;
				if (CheckAccessCore(WorkflowRuntimeAuthorizedActions.ModifyInstance))
				{
					permissionAccess = ActivityPermissionAccess.FullControl;
				}
				else
					if (CheckAccessCore(WorkflowRuntimeAuthorizedActions.StartInstance))
					{
						permissionAccess = ActivityPermissionAccess.Resubmit;
					}
					else
						if (CheckAccessCore(WorkflowRuntimeAuthorizedActions.ViewInstance))
						{
							permissionAccess = ActivityPermissionAccess.Read;
						}

				// Finished instances cap any grant above Read (by enum value) at Read, so a user
				// holding ModifyInstance on a Completed instance can still open it but not act on
				// it.
				if (permissionAccess > ActivityPermissionAccess.Read)
				{
					if (this.WorkflowInstance.Status == WorkflowInstanceStatus.Completed ||
						this.WorkflowInstance.Status == WorkflowInstanceStatus.Aborted)
					{
						return ActivityPermissionAccess.Read;
					}
				}

				// Should not be able to perform actions but viewing while in "view share" mode.
				if ((permissionAccess > ActivityPermissionAccess.Read) && (InDelegation) && (DelegationRights == DelegationRights.ViewProcessAndActivity))
				{
					return ActivityPermissionAccess.Read;
				}

				return permissionAccess;
			}
		}

		public override WorkflowSpaceAuthorizationMode AuthorizationMode
		{
			get
			{
				return WorkflowSpaceAuthorizationMode.RoleBased;
			}
		}

		public override bool CheckAccess(AuthorizedActionQualifiedName actionQualifiedName)
		{
			// Example: asking for AbortInstance on an Aborted instance returns false here even
			// when permission checks are off, because this status test runs first; only the four
			// viewing and sharing actions get past it.
			if ((this.WorkflowInstance.Status == WorkflowInstanceStatus.Completed) ||
				(this.WorkflowInstance.Status == WorkflowInstanceStatus.Aborted))
			{
				if ((actionQualifiedName != WorkflowRuntimeAuthorizedActions.ViewInstance) &&
					(actionQualifiedName != WorkflowRuntimeAuthorizedActions.ViewComments) &&
					(actionQualifiedName != WorkflowRuntimeAuthorizedActions.ViewQuestions) &&
					(actionQualifiedName != WorkflowRuntimeAuthorizedActions.ShareInstance))
				{
					return false;
				}
			}

			if (IsCheckPermissionRequired() == false)
			{
				return true;
			}

			return CheckAccessCore(actionQualifiedName);
		}

		public override bool CheckAccess(AuthorizedActionQualifiedName actionQualifiedName, ActivityInstance activityInstance)
		{
			// A recipient change needs the action itself and a running instance. If the activity
			// instance has already completed, it also needs ModifyInstance. Any other action, or a
			// recipient action the user lacks, falls back to the plain instance-level check.
			if (actionQualifiedName == WorkflowRuntimeAuthorizedActions.ReassignRecipient ||
				actionQualifiedName == WorkflowRuntimeAuthorizedActions.RemoveRecipient ||
				actionQualifiedName == WorkflowRuntimeAuthorizedActions.AddRecipient)
			{
				if (CheckAccess(actionQualifiedName))
				{
					if ((this.WorkflowInstance.Status == WorkflowInstanceStatus.Completed) ||
								(this.WorkflowInstance.Status == WorkflowInstanceStatus.Aborted))
					{
						return false;
					}

					if ((activityInstance.Status == ActivityInstanceStatus.Completed) &&
						(CheckAccess(WorkflowRuntimeAuthorizedActions.ModifyInstance) == false))
					{
						return false;
					}

					return true;
				}
			}

			return CheckAccess(actionQualifiedName);
		}

		public override void VerifyAccess(AuthorizedActionQualifiedName actionQualifiedName)
		{
			// Returns silently when checks are off; otherwise the authorization manager's
			// VerifyAccess decides, and no completed or aborted status rule is applied here.
			if (IsCheckPermissionRequired() == false)
			{
				return;
			}

			VerifyAccessCore(actionQualifiedName);
		}

		#endregion

		#region Internal Methods

		internal override ActivityPermissionAccess GetNativeActivityPermissionAccess(ActivityInstance activityInstance)
		{
			ActivityPermissionAccess permissionAccess = ActivityPermissionAccess.FullControl;

			// Non-securable activities and disabled checks keep the FullControl default. For a
			// securable activity not yet cached, TryGetValue resets permissionAccess to the enum's
			// default value. The ModifyInstance, ExecuteInstance, ViewInstance ladder may then
			// raise it, and the outcome is cached per activity instance id until the next
			// execution. This ladder uses ExecuteInstance for Resubmit, where PermissionAccess
			// uses StartInstance.
			if ((activityInstance.Activity is ISecurableItem) && IsCheckPermissionRequired() &&
					(activityInstancePermissionTable.TryGetValue(activityInstance.Id, out permissionAccess) == false))
			{
				if (CheckAccessCore(WorkflowRuntimeAuthorizedActions.ModifyInstance))
				{
					permissionAccess = ActivityPermissionAccess.FullControl;
				}
				else
					if (CheckAccessCore(WorkflowRuntimeAuthorizedActions.ExecuteInstance))
					{
						permissionAccess = ActivityPermissionAccess.Resubmit;
					}
					else
						if (CheckAccessCore(WorkflowRuntimeAuthorizedActions.ViewInstance))
						{
							permissionAccess = ActivityPermissionAccess.Read;
						}
				activityInstancePermissionTable[activityInstance.Id] = permissionAccess;
			}

			return permissionAccess;
		}

		#endregion

		#region Static Methods

		internal static bool CanStartImplementation(IWorkflowEngine engine, Workflow workflow, int userId)
		{
			IAccessControlService aclService = engine.GetServiceWithCheck<IAccessControlService>();
			UserPrincipal user = GetPrincipal(userId, engine);
			// Checks StartInstance against the workflow's space alone; there is no instance yet,
			// so no instance context or activity role assignments take part.
			return aclService.GetWorkflowAuthorizationManager().CheckAccess(WorkflowRuntimeAuthorizedActions.StartInstance, workflow.Space, user);
		}

		#endregion

		#region Private Methods

		private bool CheckAccessCore(AuthorizedActionQualifiedName action)
		{
			EnsureAuthorizationContext();
			return authorizationManager.CheckAccess(action, authorizationContext);
		}

		private void VerifyAccessCore(AuthorizedActionQualifiedName action)
		{
			EnsureAuthorizationContext();
			authorizationManager.VerifyAccess(action, authorizationContext);
		}

		private void EnsureAuthorizationContext()
		{
			if (authorizationContext == null)
			{
				authorizationContext = new ResourceAuthorizationContext(workflowInstance, user);

				// The state entry keyed by the WorkflowInstanceAuthorizationState type is how role
				// assignments reach the authorization manager; it is filled once per context, so
				// new assignments are seen only after OnWorkflowInstanceExecuted resets the
				// context.
				authorizationContext.State[typeof(WorkflowInstanceAuthorizationState)] = CreateWorkflowInstanceAuthorizationState();
			}
		}

		private WorkflowInstanceAuthorizationState CreateWorkflowInstanceAuthorizationState()
		{
			List<RoleAssignmentEntry> roleAssignments = new List<RoleAssignmentEntry>();

			RoleCollection virtualRoles = module.VirtualRoles;

			if (virtualRoles.Count > 0)
			{
				if (InDelegation)
				{
					DelegationModeAuthorization.UpdateRoleAssignments(virtualRoles, DelegationRights, this.user, roleAssignments);
				}

				// With no virtual roles no activity is visited and the assignment list stays
				// empty; a delegate without rights gets only the delegation assignments added
				// above.
				if (!(InDelegation && DelegationRights == DelegationRights.None))
				{
					ResourceId instanceId = module.ResourceIdResolver.Resolve(workflowInstance);

					// Each qualifying activity instance gets a store bound to its id over the
					// shared roleAssignments list, so whatever its extension or the default
					// message rules add is tagged with that activity instance and lands in the one
					// list handed to the state.
					foreach (ActivityInstance activityInstance in workflowInstance.ActivityInstances.UnsafeGetItems())
					{
						if (activityInstance.Activity.MetadataFields.IsAuthorizationExtension)
						{
							IActivityAuthorizationExtension authorizationExtension = (IActivityAuthorizationExtension)activityInstance.Activity;
							ResourceSecurity resourceSecurity = new ResourceSecurity(module, instanceId, new ActivityInstanceSecurityStore(activityInstance, roleAssignments), true);
							authorizationExtension.UpdateRoleAssignments(resourceSecurity.RoleBindings, activityInstance);
						}
						else if (activityInstance.Activity.MetadataFields.IsMessageActivity)
						{
							Message message = ((IMessageActivity)activityInstance.Activity).Message;
							if (message != null && message.Enabled)
							{
								ResourceSecurity resourceSecurity = new ResourceSecurity(module, instanceId, new ActivityInstanceSecurityStore(activityInstance, roleAssignments), true);
								DefaultMessageActivityAuthorization.UpdateRoleAssignments(resourceSecurity.RoleBindings, activityInstance);
							}
						}
					}
				}
			}

			return new WorkflowInstanceAuthorizationState(virtualRoles, roleAssignments);
		}

		private void OnWorkflowInstanceExecuted(object sender, WorkflowInstanceExecutedEventArgs e)
		{
			// Dropping both caches forces the next check to rebuild role assignments from the
			// instance's current activity instances.
			authorizationContext = null;
			activityInstancePermissionTable.Clear();
		}

		private static UserPrincipal GetPrincipal(int userId, IWorkflowEngine engine)
		{
			AuthenticatedUser currentUser = engine.GetCurrentUserWithCheck();
			UserPrincipal userPrincipal;
			// Reuses the authenticated user's own info when the id matches the current user or the
			// original user; any other id is looked up through IObsService.
			if (currentUser.UserId == userId)
			{
				userPrincipal = new UserPrincipal(currentUser.CurrentUserInfo);
			}
			else
				if (currentUser.OriginalUserId == userId)
				{
					userPrincipal = new UserPrincipal(currentUser.OriginalUserInfo);
				}
				else
				{
					IUserInfo user = engine.GetServiceWithCheck<IObsService>().GetUserByUserId(userId);
					userPrincipal = new UserPrincipal(user);
				}
			return userPrincipal;
		}

		#endregion

		#region ActivityInstanceSecurityStore

		/// <summary>
		/// In-memory security store scoped to one activity instance over a list shared with other
		/// stores; nothing is persisted, so AcceptChanges and Dispose have nothing to do.
		/// </summary>
		class ActivityInstanceSecurityStore : IResourceSecurityStore, IDisposable, IResourceSecurityStoreProvider
		{
			#region Private Fields

			private long activityInstanceId;
			private List<RoleAssignmentEntry> roleAssignments;

			#endregion

			#region Internal CTOR

			public ActivityInstanceSecurityStore(ActivityInstance activityInstance, List<RoleAssignmentEntry> roleAssignments)
			{
				this.activityInstanceId = activityInstance.Id;
				this.roleAssignments = roleAssignments;
			}

			#endregion

			#region IResourceSecurityStore Members

			public Guid ModuleId
			{
				get { return Guid.Empty; }
			}

			public ResourceId ResourceId
			{
				get { return null; }
			}

			public IEnumerable<RoleAssignmentEntry> GetRoleAssignments()
			{
				// Filters the shared list to the entries this activity instance added, leaving
				// other activities' assignments out of view.
				return roleAssignments.Where(ra => ra.AssignedByActivityInstanceId == activityInstanceId);
			}

			public void AddRoleAssignment(RoleAssignmentEntry entry)
			{
				// Stamps the entry with the owning activity instance id so later reads and
				// DeleteAllRoleAssignments find it; the entry object itself is changed.
				entry.AssignedByActivityInstanceId = activityInstanceId;
				roleAssignments.Add(entry);
			}

			public void DeleteAllRoleAssignments()
			{
				roleAssignments.RemoveAll(ra => ra.AssignedByActivityInstanceId == activityInstanceId);
			}

			public void DeleteRoleAssignment(RoleAssignmentEntry entry)
			{
				// Removes the first entry equal to the given one from the shared list, whichever
				// activity instance added it.
				roleAssignments.Remove(entry);
			}

			public void AcceptChanges()
			{
			}

			#endregion

			#region IDisposable Members

			public void Dispose()
			{
			}

			#endregion

			#region IResourceSecurityStoreProvider Members

			IResourceSecurityStore IResourceSecurityStoreProvider.GetStore(Guid moduleId, ResourceId resourceId)
			{
				// Any module or resource id resolves to this same store, so ResourceSecurity reads
				// and writes only this activity's slice of the shared list.
				return this;
			}

			#endregion
		}

		#endregion
	}
}
