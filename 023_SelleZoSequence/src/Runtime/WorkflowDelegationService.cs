using System;
using System.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Tokens;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// The engine's delegation service (<see cref="IDelegationService"/>): it keeps delegations in
	/// the <see cref="IDelegationDataProvider"/> of the persistence section (a delegation's
	/// fldOrgEmp gives the work, fldReplaceEmp takes it), as of the engine's time, and lets the
	/// signed-in user act for another: <see cref="SetDelegate"/> makes the current user one who
	/// acts for the given user (its UserId) while signed in as itself (its OriginalUserId),
	/// <see cref="ResetDelegate"/> makes it itself again. The rights of such a user in a workflow
	/// space are those the store gives to the signed-in user (the replacement) for the user acted
	/// for (the original employee). A host lists it under sequence.engine/services.
	/// </summary>
	public class WorkflowDelegationService : WorkflowEngineService, IDelegationService
	{
		private IDelegationDataProvider Store
		{
			get { return Engine.GetDataProviderWithCheck<IDelegationDataProvider>(); }
		}

		public void UpdateDelegation(string xmlDelegation)
		{
			Store.UpdateDelegation(xmlDelegation);
		}

		public void EndDelegation(int id)
		{
			Store.EndDelegation(id, Engine.GetEngineTime());
		}

		public int UpdateDelegation(string xmlDelegation, int id, int userId, int replaceUserId, DateTime startDate, DateTime? endDate)
		{
			return Store.UpdateDelegation(xmlDelegation, id, userId, replaceUserId, startDate, endDate);
		}

		public DataSet SelectItemByDelegationId(int id)
		{
			return Store.SelectItemByDelegationId(id);
		}

		public DataSet GetDelegationItemsByUserId(int id, bool showHistory)
		{
			return Store.GetDelegationItemsByUserId(id, showHistory, Engine.GetEngineTime());
		}

		public DataTable GetDelegationById(int id)
		{
			return Store.GetDelegationById(id);
		}

		public DelegationRights GetDelegationRights(AuthenticatedUser user, Guid workflowSpaceId)
		{
			if (user == null)
				throw new ArgumentNullException("user");

			return Store.GetDelegationRights(user.UserId, user.OriginalUserId, workflowSpaceId, Engine.GetEngineTime());
		}

		public void SetDelegate(IUserInfo userInfo)
		{
			if (userInfo == null)
				throw new ArgumentNullException("userInfo");

			AuthenticatedUser current = Engine.GetCurrentUserWithCheck();
			Act(new AuthenticatedUser(userInfo, current.OriginalUserInfo, current.TokenInfo));
		}

		public void ResetDelegate()
		{
			AuthenticatedUser current = Engine.GetCurrentUserWithCheck();
			Act(new AuthenticatedUser(current.OriginalUserInfo, null, current.TokenInfo));
		}

		/// <summary>
		/// Makes <paramref name="user"/> the current user of the thread's security context, as the
		/// current context has it (restricted or not, impersonating or not), until the host drops
		/// its contexts (the web module at the end of the request); the session names the user acted for.
		/// </summary>
		private static void Act(AuthenticatedUser user)
		{
			var session = user.TokenInfo as SessionAuthenticationTokenData;
			if (session != null)
				session.UserId = user.UserId;

			SecurityContext current = SecurityContext.Current;
			new SecurityContext(user, current.Unrestricted, current.ImpersonatedUser == current.Principal);
		}
	}
}
