using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Utility;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its organisation store and sign-in check, kept in memory: the users of its "users"
	/// setting ("id:user name:password:first name:last name", separated by ';'), their passwords
	/// kept clear. A user name and password sign in the user that has both; a user id finds its
	/// user. Its "groups" setting ("id:name:parent id", a top group's parent 0, separated by ';')
	/// holds the organisation tree: "TOP" names its top groups, "a" and a group's id that group's
	/// children; its "roles" setting ("id:title", separated by ';') the organisation's roles, and it keeps the roles given to users in a group. A group's path is its parent's path and its name, separated by '\', its number path
	/// the ids so joined, and its name is searched as the Obs search filter says. It keeps sign-in sessions as the database does: by id and application id, each
	/// read or write on a copy, a session signing in its original user. It is listed by name (the class is internal, as the store contracts are):
	/// "SystemDatabase.MemoryObsDataProvider, SystemDatabase". Members the tests'
	/// jobs don't reach are not served.
	/// </summary>
	internal sealed class MemoryObsDataProvider : ObsDataProviderBase, IAuthenticationDataProvider, ISessionAuthenticationDataProvider
	{
		readonly List<User> users = new List<User>();
		readonly Dictionary<int, string> passwords = new Dictionary<int, string>();
		readonly List<KeyValuePair<int, Group>> groups = new List<KeyValuePair<int, Group>>();
		readonly Dictionary<string, SessionAuthenticationTokenData> sessions = new Dictionary<string, SessionAuthenticationTokenData>();
		readonly List<OrganizationRole> roles = new List<OrganizationRole>();
		readonly List<KeyValuePair<int, RoleAssignment>> assignments = new List<KeyValuePair<int, RoleAssignment>>();
		readonly List<KeyValuePair<int, User>> members = new List<KeyValuePair<int, User>>();

		public override void Initialize(NameValueCollection config)
		{
			foreach (string entry in (config["users"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(':');
				var user = new User(int.Parse(parts[0]), new UserPreferences(1, "~/")) { UserName = parts[1], FirstName = parts[3], LastName = parts[4], IsActive = true };
				users.Add(user);
				passwords[user.UserId] = parts[2];
			}
			foreach (string entry in (config["groups"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(':');
				int parent = int.Parse(parts[2]);
				Group parentGroup = GetGroupByGroupId(parent);
				groups.Add(new KeyValuePair<int, Group>(parent, new Group { GroupId = int.Parse(parts[0]), DisplayName = parts[1], Path = (parentGroup == null ? "" : parentGroup.Path + "\\") + parts[1] }));
			}
			foreach (string entry in (config["roles"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(':');
				roles.Add(new OrganizationRole(int.Parse(parts[0]), parts[1], parts[1], string.Empty, false));
			}
		}

		public override void InitializeSettings(out UserPasswordFormat passwordFormat) { passwordFormat = UserPasswordFormat.Clear; }

		public override User GetUserByUserId(int userId) { return users.FirstOrDefault(u => u.UserId == userId); }
		public override IEnumerable<User> GetUsersByUserName(string userName) { return users.Where(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase)).ToList(); }
		public override IEnumerable<Group> GetMemberOf(int userId) { return new Group[0]; }
		public override UserPreferences GetUserPreferences(int userId) { return GetUserByUserId(userId).UserPreferences; }
		public override IDictionary<string, object> GetUserExtendedProperties(int userId) { return new Dictionary<string, object>(); }
		public override Group GetGroupByGroupId(int id) { return groups.Select(g => g.Value).FirstOrDefault(g => g.GroupId == id); }
		public override IDictionary<string, object> GetGroupExtendedProperties(int groupId) { return new Dictionary<string, object>(); }
		public override bool UpdateGroup(Group group) { int i = groups.FindIndex(g => g.Value.GroupId == group.GroupId); groups[i] = new KeyValuePair<int, Group>(groups[i].Key, group); return true; }
		public override IEnumerable<OrganizationRole> GetOrganizationRoles() { return roles; }
		public override DateTime GetUserPictureUpdatedAt(int userId) { return DateTime.MinValue; }
		public override Group GetGroupByPath(string path) { return groups.Select(g => g.Value).FirstOrDefault(g => g.Path == path); }
		public override string GetGroupNumberPath(int groupId)
		{
			var entry = groups.First(g => g.Value.GroupId == groupId);
			return (entry.Key == 0 ? "" : GetGroupNumberPath(entry.Key) + "\\") + groupId;
		}

		public override IEnumerable<Group> GetGroupsByGroupName(string groupName, ObsSearchFilter filter)
		{
			Func<string, bool> match = filter == ObsSearchFilter.Exact ? n => string.Equals(n, groupName, StringComparison.OrdinalIgnoreCase)
				: filter == ObsSearchFilter.StartsWith ? n => n.StartsWith(groupName, StringComparison.OrdinalIgnoreCase)
				: filter == ObsSearchFilter.EndsWith ? (Func<string, bool>)(n => n.EndsWith(groupName, StringComparison.OrdinalIgnoreCase))
				: n => n.IndexOf(groupName, StringComparison.OrdinalIgnoreCase) >= 0;
			return groups.Select(g => g.Value).Where(g => match(g.DisplayName)).ToList();
		}

		public override IEnumerable<Member> GetMembers(int groupId) { return members.Where(m => m.Key == groupId).Select(m => m.Value).ToList(); }
		public override bool AddUserToGroup(int userId, int groupId, int organizationRoleId, bool isAdmin, bool preserveData) { members.Add(new KeyValuePair<int, User>(groupId, GetUserByUserId(userId))); return true; }
		public override IEnumerable<User> GetAdminsInGroup(int groupId) { return new User[0]; }
		public override IEnumerable<RoleAssignment> GetRoleAssignmentsForGroup(int groupId) { return assignments.Where(a => a.Key == groupId).Select(a => a.Value).ToList(); }
		public override void AddRoleAssigmentsToGroup(int groupId, IEnumerable<RoleAssignment> roleAssignments) { assignments.AddRange(roleAssignments.Select(a => new KeyValuePair<int, RoleAssignment>(groupId, a))); }
		public override bool IsUserGroupManager(int userId) { return false; }
		public override bool IsUserGroupManager(int userId, int groupId) { return false; }
		// A user is its own recipient at no escalation; no user has a manager.
		public override IEnumerable<Pair<int, Guid>> GetHierarchyRoleUserId(int userId, EscalationLevel escalationLevel, int organizationRoleId)
		{
			return escalationLevel == EscalationLevel.NotSet && GetUserByUserId(userId) != null ? new[] { new Pair<int, Guid>(userId, Guid.Empty) } : new Pair<int, Guid>[0];
		}

		public IUserInfo Authenticate(UsernameAuthenticationToken token)
		{
			User user = GetUsersByUserName(token.Username).FirstOrDefault();
			string password;
			return user != null && passwords.TryGetValue(user.UserId, out password) && password == token.Password ? user : null;
		}

		public IUserInfo Authenticate(IdentityAuthenticationToken token) { return null; }

		public IUserInfo Authenticate(SessionAuthenticationToken token) { return GetUserByUserId(token.OriginalUserId); }

		static SessionAuthenticationTokenData Copy(SessionAuthenticationTokenData session)
		{
			return session == null ? null : new SessionAuthenticationTokenData
			{
				Id = session.Id, ApplicationId = session.ApplicationId, AuthenticationType = session.AuthenticationType, ValidFrom = session.ValidFrom, ValidTo = session.ValidTo,
				UserId = session.UserId, OriginalUserId = session.OriginalUserId, IsActive = session.IsActive, LogoutDate = session.LogoutDate,
			};
		}

		public SessionAuthenticationTokenData GetAuthenticationToken(string id, string appId)
		{
			lock (sessions)
			{
				SessionAuthenticationTokenData session;
				return Copy(sessions.TryGetValue(id + "|" + appId, out session) ? session : null);
			}
		}

		public SessionAuthenticationTokenData RenewAuthenticationToken(string id, string appId, DateTime validTo)
		{
			lock (sessions)
			{
				SessionAuthenticationTokenData session;
				if (!sessions.TryGetValue(id + "|" + appId, out session))
					return null;
				session.ValidTo = validTo;
				return Copy(session);
			}
		}

		public void AddAuthenticationToken(SessionAuthenticationTokenData token)
		{
			lock (sessions)
				sessions.Add(token.Id + "|" + token.ApplicationId, Copy(token));
		}

		public void UpdateAuthenticationToken(SessionAuthenticationTokenData token)
		{
			lock (sessions)
				sessions[token.Id + "|" + token.ApplicationId] = Copy(token);
		}

		public void RemoveAuthenticationToken(string id, string appId)
		{
			lock (sessions)
				sessions.Remove(id + "|" + appId);
		}

		public override IEnumerable<Group> GetObsSubTree(int userId, string parent, bool readOnly)
		{
			int parentId = parent == "TOP" ? 0 : int.Parse(parent.Substring(1));
			return groups.Where(g => g.Key == parentId).Select(g => g.Value).ToList();
		}
	}
}
