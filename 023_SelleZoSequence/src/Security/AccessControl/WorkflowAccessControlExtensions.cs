/*
 * Defines two serializable notification messages and three virtual role providers for workflow
 * runtime access. One message carries the module and component whose access-control rules changed,
 * and the other carries the module id and name whose roles changed. Each provider registers itself
 * with the module builder in OnBuild, and Populate adds its named dynamic roles with rules on the
 * workflow runtime component. The static UpdateRoleAssignments methods then tie users to those
 * roles. The form and message providers intersect a role binding with the activity creator or with
 * the message recipients. The delegation provider appends a role assignment entry chosen from the
 * user's delegation rights.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Repository;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Security.AccessControl
{
	[System.Runtime.Serialization.DataContract]
	public class AccessControlRulesChangedNotificationMessage : NotificationMessage
	{
		public AccessControlRulesChangedNotificationMessage(Guid moduleId, Guid componentId)
		{
			ModuleId = moduleId;
			ComponentId = componentId;
		}

		AccessControlRulesChangedNotificationMessage()
		{
		}

		[System.Runtime.Serialization.DataMember]
		public Guid ModuleId { get; private set; }

		[System.Runtime.Serialization.DataMember]
		public Guid ComponentId { get; private set; }
	}

	[System.Runtime.Serialization.DataContract]
	public class AccessControlRolesChangedNotificationMessage : NotificationMessage
	{
		public AccessControlRolesChangedNotificationMessage(Guid moduleId, string moduleName)
		{
			ModuleId = moduleId;
			ModuleName = moduleName;
		}

		AccessControlRolesChangedNotificationMessage()
		{
		}

		[System.Runtime.Serialization.DataMember]
		public Guid ModuleId { get; private set; }

		[System.Runtime.Serialization.DataMember]
		public string ModuleName { get; private set; }
	}

	public sealed class DefaultFormActivityAuthorization : IAccessControlModuleBuilderExtension, IVirtualRoleProvider
	{
		private const string FormCreatorRoleName = "__DynamicRoles$FormCreator";

		public void OnBuild(AccessControlModuleBuilder builder, AccessControlServiceContext context)
		{
			builder.VirtualRoleProviders.Add(this);
		}

		public void Populate(RoleCollection roles)
		{
			// The role permits only view and execute on the workflow runtime component; every
			// other action on that component is left unset rather than denied.
			var role = roles.Add(FormCreatorRoleName);
			var rule = role.RuleSet[WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentId];
			rule[WorkflowRuntimeAuthorizedActions.ViewInstance.Name] = AuthorizedActionAccessType.Permit;
			rule[WorkflowRuntimeAuthorizedActions.ExecuteInstance.Name] = AuthorizedActionAccessType.Permit;
		}

		public static void UpdateRoleAssignments(RoleBindingSet roleBindings, ActivityInstance activityInstance)
		{
			// The list holds only the activity creator, so the form creator binding is intersected
			// with that single user; for an activity created by user 42, the list is just user 42.
			var principals = new List<PrincipalReference>();
			principals.Add(new UserPrincipalReference(activityInstance.CreatedById));
			roleBindings[FormCreatorRoleName].IntersectWith(principals);
		}
	}

	public sealed class DefaultMessageActivityAuthorization : IAccessControlModuleBuilderExtension, IVirtualRoleProvider
	{
		private const string MessageRecipientRoleName = "__DynamicRoles$.MessageRecipient";

		public void OnBuild(AccessControlModuleBuilder builder, AccessControlServiceContext context)
		{
			builder.VirtualRoleProviders.Add(this);
		}

		public void Populate(RoleCollection roles)
		{
			var role = roles.Add(MessageRecipientRoleName);
			var rule = role.RuleSet[WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentId];
			rule[WorkflowRuntimeAuthorizedActions.ViewInstance.Name] = AuthorizedActionAccessType.Permit;
			rule[WorkflowRuntimeAuthorizedActions.ExecuteInstance.Name] = AuthorizedActionAccessType.Permit;
		}

		public static void UpdateRoleAssignments(RoleBindingSet roleBindings, ActivityInstance activityInstance)
		{
			var principals = new List<PrincipalReference>();
			// One entry is added per message instance. A recipient of two messages appears twice,
			// and an activity with no messages passes an empty list to IntersectWith.
			foreach (MessageInstance messageInstance in activityInstance.MessagesInstances)
			{
				int userId = messageInstance.ToId;
				var principal = new UserPrincipalReference(userId);
				principals.Add(principal);
			}
			roleBindings[MessageRecipientRoleName].IntersectWith(principals);
		}
	}

	internal sealed class DelegationModeAuthorization : IAccessControlModuleBuilderExtension, IVirtualRoleProvider
	{
		private const string NoAccessDelegationRoleName = "__DynamicRoles$NoAccessDelegationRoleName";
		private const string MessageOnlyDelegationRoleName = "__DynamicRoles$MessageOnlyDelegationRoleName";

		public void OnBuild(AccessControlModuleBuilder builder, AccessControlServiceContext context)
		{
			builder.VirtualRoleProviders.Add(this);
		}

		public void Populate(RoleCollection roles)
		{
			// No Access Delegation Role
			var noAccessDelegationRole = roles.Add(NoAccessDelegationRoleName);
			var messageOnlyDelegationRole = roles.Add(MessageOnlyDelegationRoleName);

			var noAccessRule = noAccessDelegationRole.RuleSet[WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentId];
			var messageOnlyRule = messageOnlyDelegationRole.RuleSet[WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentId];

			// ViewInstance is the one action the message-only role does not deny, so message-only
			// delegates keep view access while the no-access role denies every listed action.
			AuthorizedAction defaultReadOnlyAction = WorkflowRuntimeAuthorizedActions.ViewInstance;
			// The action list is read from the no-access rule but applied to both rules, which
			// works because both rules are looked up under the same workflow runtime component id.
			foreach (var action in noAccessRule.Actions)
			{
				noAccessRule[action.Name] = AuthorizedActionAccessType.Deny;
				if (action.Name != defaultReadOnlyAction.Name)
				{
					messageOnlyRule[action.Name] = AuthorizedActionAccessType.Deny;
				}
			}
		}

		internal static void UpdateRoleAssignments(RoleCollection roles, DelegationRights delegationRights, UserPrincipal principal, IList<RoleAssignmentEntry> roleAssignments)
		{
			// AllowProcessAndInstance adds nothing; None selects the no-access role and any other
			// value the message-only role. If the role is not found by name, no entry is added.
			if (delegationRights != DelegationRights.AllowProcessAndInstance)
			{
				string delegationRoleName = (delegationRights == DelegationRights.None) ? NoAccessDelegationRoleName : MessageOnlyDelegationRoleName;
				Role delegationRole = roles[delegationRoleName];
				if (delegationRole != null)
				{
					roleAssignments.Add(
						new RoleAssignmentEntry
						{
							UserId = principal.UserId,
							Type = RoleAssignmentEntryType.CustomDynamicRole,
							RoleInternalId = delegationRole.InternalId,
						});
				}
			}
		}
	}
}
