using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its access control store, kept in memory for the life of the process: the roles of
	/// its "roles" setting ("internal id:id:name", separated by ';'), which every module has, and the roles added, and the
	/// role assignments of each resource, numbered as added and deleted by their number, one by one or all of a resource's.
	/// It keeps no rules and gives no access rights of its own. No error is transient. Listed by name (the class is
	/// internal, as the store contracts are): "SystemDatabase.MemoryAccessControlDataProvider, SystemDatabase". Each
	/// engine start (Initialize) starts from its settings' roles and no assignments.
	/// </summary>
	internal sealed class MemoryAccessControlDataProvider : IAccessControlDataProvider
	{
		static readonly object SyncRoot = new object();
		static readonly List<RoleEntry> roles = new List<RoleEntry>();
		static readonly Dictionary<string, List<RoleAssignmentEntry>> assignments = new Dictionary<string, List<RoleAssignmentEntry>>();
		static long lastId;

		static Exception NotServed() { return new NotSupportedException("The system database's stand-in: its access control store does not serve this."); }

		/// <summary>The role assignments held for the resource (its id as text), in the order added.</summary>
		public static IList<RoleAssignmentEntry> AssignmentsOf(string resourceId)
		{
			lock (SyncRoot)
			{
				List<RoleAssignmentEntry> list;
				return assignments.TryGetValue(resourceId, out list) ? list.ToList() : new List<RoleAssignmentEntry>();
			}
		}

		public IRetryErrorDetectionPolicy ErrorDetection { get { return new Retry.RetryErrorDetectionPolicy(e => false); } }

		public void Initialize(NameValueCollection config)
		{
			lock (SyncRoot)
			{
				roles.Clear();
				assignments.Clear();
				foreach (string entry in (config["roles"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = entry.Split(':');
					roles.Add(new RoleEntry { InternalId = int.Parse(parts[0]), Id = new Guid(parts[1]), Name = parts[2] });
				}
			}
		}

		public IEnumerable<RoleEntry> GetRoles(Guid moduleId)
		{
			lock (SyncRoot) return roles.ToList();
		}

		public int AddRole(Guid moduleId, Guid id, string roleName, string roleDescription)
		{
			lock (SyncRoot)
			{
				int internalId = roles.Select(r => r.InternalId).DefaultIfEmpty(0).Max() + 1;
				roles.Add(new RoleEntry { InternalId = internalId, Id = id, Name = roleName, Description = roleDescription });
				return internalId;
			}
		}

		public void UpdateRole(RoleEntry role)
		{
			lock (SyncRoot) roles[roles.FindIndex(r => r.InternalId == role.InternalId)] = role;
		}

		public void DeleteRole(int roleId)
		{
			lock (SyncRoot) roles.RemoveAll(r => r.InternalId == roleId);
		}

		public RuleEntry GetRule(Guid moduleId, int roleId, Guid componentId) { return null; }
		public IEnumerable<RuleEntry> GetRules(Guid moduleId, Guid componentId) { return Enumerable.Empty<RuleEntry>(); }
		public void UpdateRule(RuleEntry rule) { throw NotServed(); }

		static List<RoleAssignmentEntry> Of(ResourceId resourceId)
		{
			List<RoleAssignmentEntry> list;
			if (!assignments.TryGetValue(resourceId.ToString(), out list))
				assignments.Add(resourceId.ToString(), list = new List<RoleAssignmentEntry>());
			return list;
		}

		public IEnumerable<RoleAssignmentEntry> GetRoleAssignments(Guid moduleId, ResourceId resourceId) { lock (SyncRoot) return Of(resourceId).ToList(); }

		public long AddRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry)
		{
			lock (SyncRoot)
			{
				entry.Id = ++lastId;
				Of(resourceId).Add(entry);
				return entry.Id;
			}
		}

		public void DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, long id) { lock (SyncRoot) Of(resourceId).RemoveAll(e => e.Id == id); }

		public long DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry)
		{
			DeleteRoleAssignment(moduleId, resourceId, entry.Id);
			return entry.Id;
		}

		public void DeleteAllRoleAssignments(Guid moduleId, ResourceId resourceId) { lock (SyncRoot) Of(resourceId).Clear(); }

		public void GetAccessRights(Guid moduleId, Guid componentId, ResourceId resourceId, int userId, out int allowMask, out int denyMask)
		{
			allowMask = 0;
			denyMask = 0;
		}
	}
}
