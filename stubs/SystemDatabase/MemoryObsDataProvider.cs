using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Utility;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its organisation store and sign-in check, kept in memory: the users of its "users"
	/// setting ("id:user name:password:first name:last name", then optionally ":e-mail", ":title" (a role id) and
	/// ":calendar id", separated by ';'), their passwords kept as its "passwordFormat" setting says (Clear, the default, or
	/// Encrypted, as the database's settings row gives it; the setting's passwords are clear and kept so encoded), and the
	/// users the program creates, up to the licensed number of users of its "maxUsers" setting (none: no limit).
	/// A user name and password sign in the user that has both; a user id finds its
	/// user. Its "groups" setting ("id:name:parent id", a top group's parent 0, then optionally ":calendar id", separated by ';')
	/// holds the organisation tree: "TOP" names its top groups, "a" and a group's id that group's
	/// children; its "roles" setting ("id:title", separated by ';') the organisation's roles; its "members" setting
	/// ("user id:group id", then ":manager" for a manager of the group, separated by ';') the groups' members, and its
	/// "assignments" setting ("user id:group id:role id", separated by ';') the roles given to users in a group; it keeps
	/// the members and roles the program adds. A user's managers (direct escalation) are the managers of the user's
	/// groups, each with the group's calendar. A group's path is its parent's path and its name, separated by '\', its number path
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
		// (group id, user id, role id)
		readonly List<Tuple<int, int, int>> assignments = new List<Tuple<int, int, int>>();
		// (group id, user id, manager of the group)
		readonly List<Tuple<int, int, bool>> members = new List<Tuple<int, int, bool>>();
		UserPasswordFormat passwordFormat = UserPasswordFormat.Clear;
		int maxUsers = int.MaxValue;

		/// <summary>The store the last engine started (Initialize); a test reads its rows.</summary>
		internal static MemoryObsDataProvider Current { get; private set; }

		/// <summary>The users it holds: those of its settings, then those the program created.</summary>
		internal IList<User> Users { get { return users.ToList(); } }

		/// <summary>The user's password as it keeps it, in its password format.</summary>
		internal string PasswordOf(int userId) { return passwords[userId]; }

		static IEnumerable<string[]> Entries(NameValueCollection config, string name)
		{
			return (config[name] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Split(':'));
		}

		static string Part(string[] parts, int index) { return parts.Length > index && parts[index].Length > 0 ? parts[index] : null; }

		public override void Initialize(NameValueCollection config)
		{
			if (config["passwordFormat"] != null)
				passwordFormat = (UserPasswordFormat)Enum.Parse(typeof(UserPasswordFormat), config["passwordFormat"]);
			if (config["maxUsers"] != null)
				maxUsers = int.Parse(config["maxUsers"]);
			foreach (string[] parts in Entries(config, "users"))
			{
				var user = new User(int.Parse(parts[0]), new UserPreferences(1, "~/")) { UserName = parts[1], FirstName = parts[3], LastName = parts[4], IsActive = true };
				user.Email = Part(parts, 5);
				user.Title = Part(parts, 6) == null ? 0 : int.Parse(parts[6]);
				user.CalendarId = Part(parts, 7) == null ? Guid.Empty : new Guid(parts[7]);
				users.Add(user);
				passwords[user.UserId] = passwordFormat == UserPasswordFormat.Encrypted && parts[2].Length > 0 ? Cryptography.Encrypt(parts[2]) : parts[2];
			}
			foreach (string[] parts in Entries(config, "groups"))
			{
				int parent = int.Parse(parts[2]);
				Group parentGroup = GetGroupByGroupId(parent);
				groups.Add(new KeyValuePair<int, Group>(parent, new Group { GroupId = int.Parse(parts[0]), DisplayName = parts[1], Path = (parentGroup == null ? "" : parentGroup.Path + "\\") + parts[1],
					CalendarId = Part(parts, 3) == null ? Guid.Empty : new Guid(parts[3]) }));
			}
			foreach (string[] parts in Entries(config, "roles"))
				roles.Add(new OrganizationRole(int.Parse(parts[0]), parts[1], parts[1], string.Empty, false));
			foreach (string[] parts in Entries(config, "members"))
				members.Add(Tuple.Create(int.Parse(parts[1]), int.Parse(parts[0]), Part(parts, 2) == "manager"));
			foreach (string[] parts in Entries(config, "assignments"))
				assignments.Add(Tuple.Create(int.Parse(parts[1]), int.Parse(parts[0]), int.Parse(parts[2])));
			Current = this;
		}

		public override void InitializeSettings(out UserPasswordFormat passwordFormat) { passwordFormat = this.passwordFormat; }

		// The password comes encoded by the program, as the format says; past the licensed number of users none is created.
		public override User CreateUser(string firstName, string lastName, string useName, string email, string domain, string password, UserPasswordFormat passwordFormat, string language, string timeZoneId, int organizationRoleId, bool isGlobalAdmin, bool isDeveloper, bool isActive, Guid calendarId, int startPageId, IDictionary<string, object> extendedProperties, out MemberUpdateStatus status)
		{
			if (users.Count >= maxUsers)
			{
				status = MemberUpdateStatus.LicensedUserNumberExceeded;
				return null;
			}
			var user = new User(users.Select(u => u.UserId).DefaultIfEmpty(0).Max() + 1, new UserPreferences((short)startPageId, "~/"))
			{
				UserName = useName, FirstName = firstName, LastName = lastName, Email = email, Domain = domain, Title = organizationRoleId,
				IsAdministrator = isGlobalAdmin, IsDeveloper = isDeveloper, IsActive = isActive, CalendarId = calendarId,
			};
			users.Add(user);
			passwords[user.UserId] = password;
			status = MemberUpdateStatus.Success;
			return user;
		}

		public override User GetUserByUserId(int userId) { return users.FirstOrDefault(u => u.UserId == userId); }
		public override IEnumerable<User> GetUsersByUserName(string userName) { return users.Where(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase)).ToList(); }
		public override IEnumerable<Group> GetMemberOf(int userId) { return members.Where(m => m.Item2 == userId).Select(m => GetGroupByGroupId(m.Item1)).ToList(); }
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

		public override IEnumerable<Member> GetMembers(int groupId) { return members.Where(m => m.Item1 == groupId).Select(m => (Member)GetUserByUserId(m.Item2)).ToList(); }
		public override bool AddUserToGroup(int userId, int groupId, int organizationRoleId, bool isAdmin, bool preserveData) { members.Add(Tuple.Create(groupId, userId, isAdmin)); return true; }
		public override IEnumerable<User> GetAdminsInGroup(int groupId) { return members.Where(m => m.Item1 == groupId && m.Item3).Select(m => GetUserByUserId(m.Item2)).ToList(); }
		public override bool IsExistsUsersWithoutRole(int groupId) { return members.Any(m => m.Item1 == groupId && !assignments.Any(a => a.Item1 == groupId && a.Item2 == m.Item2 && a.Item3 != 0)); }

		// The roles given in the group, each marked when its user manages the group, and a row of no role for each manager without one.
		public override IEnumerable<RoleAssignment> GetRoleAssignmentsForGroup(int groupId)
		{
			var rows = new List<RoleAssignment>();
			foreach (var assignment in assignments.Where(a => a.Item1 == groupId))
			{
				OrganizationRole role = roles.FirstOrDefault(r => r.RoleId == assignment.Item3);
				rows.Add(new RoleAssignment { UserId = assignment.Item2, TitleId = assignment.Item3, Name = role == null ? null : role.RoleName, Title = role == null ? null : role.RoleTitle, IsGroupManager = IsUserGroupManager(assignment.Item2, groupId) });
			}
			foreach (var manager in members.Where(m => m.Item1 == groupId && m.Item3 && !assignments.Any(a => a.Item1 == groupId && a.Item2 == m.Item2)))
				rows.Add(new RoleAssignment { UserId = manager.Item2, TitleId = 0, IsGroupManager = true });
			return rows;
		}

		public override void AddRoleAssigmentsToGroup(int groupId, IEnumerable<RoleAssignment> roleAssignments) { assignments.AddRange(roleAssignments.Select(a => Tuple.Create(groupId, a.UserId, a.TitleId))); }
		public override bool IsUserGroupManager(int userId) { return members.Any(m => m.Item2 == userId && m.Item3); }
		public override bool IsUserGroupManager(int userId, int groupId) { return members.Any(m => m.Item1 == groupId && m.Item2 == userId && m.Item3); }

		// A user is its own recipient at no escalation; its direct managers are the other managers of its groups, each
		// with the group's calendar; no higher manager is served.
		public override IEnumerable<Pair<int, Guid>> GetHierarchyRoleUserId(int userId, EscalationLevel escalationLevel, int organizationRoleId)
		{
			if (escalationLevel == EscalationLevel.NotSet)
				return GetUserByUserId(userId) != null ? new[] { new Pair<int, Guid>(userId, Guid.Empty) } : new Pair<int, Guid>[0];
			if (escalationLevel != EscalationLevel.Direct)
				return new Pair<int, Guid>[0];
			return (from own in members
					where own.Item2 == userId
					from manager in members
					where manager.Item1 == own.Item1 && manager.Item3 && manager.Item2 != userId
					select new Pair<int, Guid>(manager.Item2, GetGroupByGroupId(own.Item1).CalendarId)).ToList();
		}

		public IUserInfo Authenticate(UsernameAuthenticationToken token)
		{
			User user = GetUsersByUserName(token.Username).FirstOrDefault();
			string password;
			return user != null && passwords.TryGetValue(user.UserId, out password)
				&& (passwordFormat == UserPasswordFormat.Encrypted && password.Length > 0 ? Cryptography.Decrypt(password) : password) == token.Password ? user : null;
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
