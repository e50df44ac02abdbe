/*
 * Holds one user's delegation status within one workflow space. Rights are fetched once from the
 * delegation service on first read, while the delegate test is re-evaluated against the current
 * user on every call.
 */
using System;
using SelleZo.Sequence.Security.Utility;

namespace SelleZo.Sequence.Security
{
	sealed class UserWorkflowDelegationState
	{
		private Func<AuthenticatedUser> getCurrentUser;
		private Lazy<DelegationRights> delegationRightsLazy;
		private int userId;

		public UserWorkflowDelegationState(Func<AuthenticatedUser> getCurrentUser, int userId, Guid workflowSpaceId, IServiceProvider provider)
		{
			Guard.ArgumentNotNull(nameof(provider), provider);
			Guard.ArgumentNotNull(nameof(getCurrentUser), getCurrentUser);

			this.userId = userId;
			this.getCurrentUser = getCurrentUser;
			// If no current user exists on first read, None is cached for this object's lifetime
			// and the service is not asked later.
			delegationRightsLazy =
				new Lazy<DelegationRights>(
					() =>
					CurrentUser == null ? DelegationRights.None : SetDelegationRights(CurrentUser, workflowSpaceId, provider));
		}

		private AuthenticatedUser CurrentUser
		{
			get
			{
				return getCurrentUser();
			}
		}

		internal DelegationRights DelegationRights
		{
			get
			{
				return delegationRightsLazy.Value;
			}
		}

		internal bool InDelegation
		{
			get
			{
				// True only when the current user is acting as a delegate and is the same user
				// this state was created for.
				if (CurrentUser != null && CurrentUser.IsDelegate && CurrentUser.UserId == userId)
				{
					return true;
				}
				return false;
			}
		}

		private static DelegationRights SetDelegationRights(AuthenticatedUser user, Guid workflowSpaceId, IServiceProvider provider)
		{
			var delegationState = (Runtime.IDelegationService)provider.GetService(typeof(Runtime.IDelegationService));

			return delegationState.GetDelegationRights(user, workflowSpaceId);
		}
	}
}
