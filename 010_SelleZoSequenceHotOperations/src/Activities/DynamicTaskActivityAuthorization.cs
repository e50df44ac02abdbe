using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Runtime.Descriptors;
using SelleZo.Sequence.HotOperations.Activities.Operations;

namespace SelleZo.Sequence.HotOperations.Activities
{
	using SelleZo.Sequence.Security;

	/// <summary>
	/// Narrows update rights once a user has fetched (taken) the task: only the fetching user keeps
	/// Update.
	/// </summary>
	internal sealed class DynamicTaskActivityAuthorization
	{
		private DynamicTaskActivityAuthorization()
		{
		}

		internal static ActivityPermissionAccess GetPermissionAccess(ActivityInstance activityInstance, int userId, ActivityPermissionAccess permission)
		{
			// A null FetchedById is treated the same as 0, meaning nobody has taken the task.
			var fetchedById = activityInstance.FetchedById ?? 0;

			// ActivityInstance is not fetched, then apply Assignee settings with no changes
			if (fetchedById == 0)
			{
				return permission;
			}

			// Other user has fetched the task, apply no update permissions
			if (userId != fetchedById && permission > ActivityPermissionAccess.Read)
			{
				return ActivityPermissionAccess.Read;
			}

			// Same user has fetched the task or already disallowed for another reason, keep update permissions
			return permission;
		}
	}
}
