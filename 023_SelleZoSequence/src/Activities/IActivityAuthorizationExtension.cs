/*
 * Declares a hook for activity security that updates an activity instance's role bindings and
 * answers permission queries for a user on activity instances or message instances.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Activities
{
	public interface IActivityAuthorizationExtension
	{
		void UpdateRoleAssignments(RoleBindingSet roleBindings, ActivityInstance activityInstance);
		/// <summary>
		/// The two overloads differ only in the instance inspected; each takes the requested
		/// permission and returns an ActivityPermissionAccess value.
		/// </summary>
		ActivityPermissionAccess GetPermissionAccess(ActivityInstance activityInstance, int userId, ActivityPermissionAccess permission);
		ActivityPermissionAccess GetPermissionAccess(MessageInstance messageInstance, int userId, ActivityPermissionAccess permission);
	}
}
