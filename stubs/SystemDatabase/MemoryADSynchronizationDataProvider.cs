using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.DirectoryServices;
using System.Linq;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.WindowsServices.ADSS;
using SelleZo.Sequence.WindowsServices.ADSS.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the directory synchronisation (the directory synchronisation
	/// service's row-by-row path), kept in memory. Its "filters" setting holds the directory filters to read, rows
	/// separated by ';', each its id, LDAP path and LDAP filter separated by spaces (the LDAP filter is the rest of the
	/// row), e.g. "7 127.0.0.1:3890/dc=toolkit,dc=local (objectClass=user)"; each inserts, updates and deletes, binds
	/// anonymously and takes the configured domain. Its "properties" setting holds the properties to synchronise, rows
	/// separated by ';', each its name and class ("User" or "Organization") separated by ':'.
	/// It keeps what the synchronisation writes: the users (<see cref="Employees"/>, by object GUID or by domain and
	/// user name as the unique key says), the organisation units and groups (<see cref="Organizations"/>, by object
	/// GUID), the groups' members (<see cref="Memberships"/>, rebuilt from the members of the groups handled in the
	/// cycle, through nested groups, active users only), each filter's last synchronisation time and the service's
	/// state (<see cref="State"/>). A user or organisation row that a filter with delete no longer saw in a cycle
	/// without errors is deactivated (a user) or removed (an organisation unit or group). An object's GUID is its
	/// objectGUID, or on an LDAP directory without one its entryUUID; its distinguished name its distinguishedName,
	/// or the DN of its path; a user's name its sAMAccountName, or its uid. A row is updated when the directory's
	/// whenChanged is later than the stored one, or either has none. Each handled object and the rebuilt members are
	/// traced, as the SQL Server provider traces them. The bulk path is not served.
	/// Listed by name (the class is internal, as the other stores are):
	/// "SystemDatabase.MemoryADSynchronizationDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemoryADSynchronizationDataProvider : IADSynchronizationDataProvider, IADBulkSynchronizationDataProvider, IADSynchronizationServiceStateDataProvider
	{
		/// <summary>
		/// A synchronised user (the employees table's row).
		/// </summary>
		internal sealed class Employee
		{
			internal int Id;
			internal Guid ObjectGuid;
			internal string Domain;
			internal string UserName;
			internal string DistinguishedName;
			internal bool Active;
			internal int FilterId;
			internal DateTime? WhenChanged;
			internal Dictionary<string, string> Properties = new Dictionary<string, string>();
		}

		/// <summary>
		/// A synchronised organisation unit or group (the organisation table's row).
		/// </summary>
		internal sealed class Organization
		{
			internal int Id;
			internal Guid ObjectGuid;
			internal string Name;
			internal string DistinguishedName;
			internal bool IsADGroup;
			internal int FilterId;
			internal DateTime? WhenChanged;
			internal Dictionary<string, string> Properties = new Dictionary<string, string>();
		}

		sealed class Filter
		{
			internal int Id;
			internal string Ldap;
			internal string LdapFilter;
			internal DateTime LastSyncAt = new DateTime(1900, 1, 1);
		}

		readonly object syncRoot = new object();
		readonly List<Filter> filters = new List<Filter>();
		readonly List<ADProperty> properties = new List<ADProperty>();
		readonly List<Employee> employees = new List<Employee>();
		readonly List<Organization> organizations = new List<Organization>();
		readonly List<KeyValuePair<int, int>> memberships = new List<KeyValuePair<int, int>>();
		// The members of the groups handled in the cycle (group GUID, member DN), and the rows each filter saw in it (filter id, row id).
		readonly List<KeyValuePair<Guid, string>> groupMembers = new List<KeyValuePair<Guid, string>>();
		readonly HashSet<KeyValuePair<int, int>> seen = new HashSet<KeyValuePair<int, int>>();
		int lastId;

		static Exception NotServed() { return new NotSupportedException("The system database's stand-in: its directory synchronisation store does not serve the bulk synchronisation."); }

		public void Initialize(NameValueCollection config)
		{
			foreach (string row in (config["filters"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = row.Trim().Split(new[] { ' ' }, 3);
				filters.Add(new Filter { Id = int.Parse(parts[0]), Ldap = parts[1], LdapFilter = parts[2] });
			}
			foreach (string row in (config["properties"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = row.Trim().Split(':');
				properties.Add(new ADProperty(parts[0], (ADClassType)Enum.Parse(typeof(ADClassType), parts[1]), false, null, null));
			}
		}

		/// <summary>
		/// The synchronised users (for a test to read).
		/// </summary>
		internal IList<Employee> Employees { get { lock (syncRoot) return employees.ToList(); } }

		/// <summary>
		/// The synchronised organisation units and groups (for a test to read).
		/// </summary>
		internal IList<Organization> Organizations { get { lock (syncRoot) return organizations.ToList(); } }

		/// <summary>
		/// The groups' members as group id and user id (for a test to read).
		/// </summary>
		internal IList<KeyValuePair<int, int>> Memberships { get { lock (syncRoot) return memberships.ToList(); } }

		/// <summary>
		/// The service's last stored state and its time.
		/// </summary>
		internal KeyValuePair<ServiceState, DateTimeOffset?> State { get; private set; }

		/// <summary>
		/// The filter's last synchronisation time.
		/// </summary>
		internal DateTime LastSyncAt(int filterId) { lock (syncRoot) return filters.First(f => f.Id == filterId).LastSyncAt; }

		public void GetADFiltersAndProperties(IList<ADFilter> filters, IList<ADProperty> properties)
		{
			lock (syncRoot)
			{
				foreach (Filter filter in this.filters)
					filters.Add(new ADFilter(filter.Id, filter.Ldap, filter.LdapFilter, null, true, true, true, filter.LastSyncAt));
				foreach (ADProperty property in this.properties)
					properties.Add(property);
			}
		}

		public void UpdateLastSyncAt(int filterId, DateTime lastSyncAt)
		{
			lock (syncRoot) filters.First(f => f.Id == filterId).LastSyncAt = lastSyncAt;
		}

		public void UpdateState(ServiceState state, DateTimeOffset? date)
		{
			State = new KeyValuePair<ServiceState, DateTimeOffset?>(state, date);
		}

		static string Value(DirectoryEntry de, string name)
		{
			PropertyValueCollection values = de.Properties[name];
			return values.Count == 0 ? null : string.Join("|", values.Cast<object>());
		}

		static string DistinguishedName(DirectoryEntry de)
		{
			string dn = Value(de, "distinguishedName");
			if (dn != null)
				return dn;
			string rest = de.Path.Substring(de.Path.IndexOf("://", StringComparison.Ordinal) + 3);
			return rest.Substring(rest.IndexOf('/') + 1);
		}

		// Read last: reading entryUUID reloads the entry's cache with it (the entry's other values read before stay).
		static Guid ObjectGuid(DirectoryEntry de)
		{
			if (de.Properties.Contains("objectGUID"))
				return new Guid((byte[])de.Properties["objectGUID"].Value);
			de.RefreshCache(new[] { "entryUUID" });
			return new Guid((string)de.Properties["entryUUID"].Value);
		}

		static bool Changed(DateTime? stored, DateTime? whenChanged)
		{
			return stored == null || whenChanged == null || stored < whenChanged;
		}

		static void Fill(Dictionary<string, string> row, IEnumerable<ADProperty> properties, ADClassType classType, DirectoryEntry de)
		{
			foreach (ADProperty property in properties.Where(p => p.ClassType == classType))
				row[property.PropertyName] = Value(de, property.PropertyName);
		}

		public void HandleUser(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, string domain, UniqueKeyProperty uniqueKey, string apostrophe)
		{
			var row = new Employee { Domain = domain, UserName = Value(de, "sAMAccountName") ?? Value(de, "uid"), DistinguishedName = DistinguishedName(de), FilterId = filter.Id };
			object control = de.Properties["userAccountControl"].Value;
			row.Active = control == null || (Convert.ToInt32(control) & 0x0002) == 0;
			row.WhenChanged = de.Properties["whenChanged"].Value as DateTime?;
			Fill(row.Properties, properties, ADClassType.User, de);
			row.ObjectGuid = ObjectGuid(de);
			lock (syncRoot)
			{
				Employee stored = uniqueKey == UniqueKeyProperty.objectGuid ? employees.FirstOrDefault(e => e.ObjectGuid == row.ObjectGuid)
					: employees.FirstOrDefault(e => string.Equals(e.Domain, domain, StringComparison.OrdinalIgnoreCase) && string.Equals(e.UserName, row.UserName, StringComparison.OrdinalIgnoreCase));
				if (stored == null && filter.Insert)
				{
					row.Id = ++lastId;
					employees.Add(stored = row);
				}
				else if (stored != null && filter.Update && Changed(stored.WhenChanged, row.WhenChanged))
				{
					row.Id = stored.Id;
					employees[employees.IndexOf(stored)] = stored = row;
				}
				if (stored != null && filter.Delete)
					seen.Add(new KeyValuePair<int, int>(filter.Id, stored.Id));
			}
			DiagnosticUtility.Runtime.TraceInformationData($@"User object has been handled successfully.
Username: {row.UserName}
objectGUID: {row.ObjectGuid}
distinguishedName: {row.DistinguishedName}
Domain: {domain}");
		}

		void HandleOrganization(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, bool isADGroup)
		{
			var row = new Organization { Name = Value(de, "name") ?? de.Name.Substring(de.Name.IndexOf('=') + 1), DistinguishedName = DistinguishedName(de), IsADGroup = isADGroup, FilterId = filter.Id };
			row.WhenChanged = de.Properties["whenChanged"].Value as DateTime?;
			Fill(row.Properties, properties, ADClassType.Organization, de);
			List<string> members = isADGroup ? de.Properties["member"].Cast<object>().Select(m => m.ToString()).ToList() : null;
			row.ObjectGuid = ObjectGuid(de);
			lock (syncRoot)
			{
				Organization stored = organizations.FirstOrDefault(o => o.ObjectGuid == row.ObjectGuid);
				if (stored == null && filter.Insert)
				{
					row.Id = ++lastId;
					organizations.Add(stored = row);
				}
				else if (stored != null && filter.Update && Changed(stored.WhenChanged, row.WhenChanged))
				{
					row.Id = stored.Id;
					organizations[organizations.IndexOf(stored)] = stored = row;
				}
				if (stored != null && filter.Delete)
					seen.Add(new KeyValuePair<int, int>(filter.Id, stored.Id));
				if (members != null)
					groupMembers.AddRange(members.Select(m => new KeyValuePair<Guid, string>(row.ObjectGuid, m)));
			}
			DiagnosticUtility.Runtime.TraceInformationData($@"{(isADGroup ? "Group" : "Domain or OrganizationUnit")} object has been handled successfully.
Name: {row.Name}
objectGUID: {row.ObjectGuid}
distinguishedName: {row.DistinguishedName}");
		}

		public void HandleGroup(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, UniqueKeyProperty uniqueKey, string apostrophe)
		{
			HandleOrganization(properties, de, filter, true);
		}

		public void HandleOrganization(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, UniqueKeyProperty uniqueKey, string apostrophe)
		{
			HandleOrganization(properties, de, filter, false);
		}

		public void ExecuteDeleteQuery(int filterId, UniqueKeyProperty uniqueKey)
		{
			lock (syncRoot)
			{
				foreach (Employee employee in employees.Where(e => e.FilterId == filterId && e.Active && !seen.Contains(new KeyValuePair<int, int>(filterId, e.Id))))
				{
					employee.Active = false;
					memberships.RemoveAll(m => m.Value == employee.Id);
				}
				foreach (Organization organization in organizations.Where(o => o.FilterId == filterId && !seen.Contains(new KeyValuePair<int, int>(filterId, o.Id))).ToList())
				{
					organizations.Remove(organization);
					memberships.RemoveAll(m => m.Key == organization.Id);
				}
			}
			DeleteTemporaryTables(filterId);
		}

		public void DeleteTemporaryTables(int filterId)
		{
			lock (syncRoot)
			{
				seen.RemoveWhere(s => s.Key == filterId);
			}
		}

		public void ClearGroupMembershipHelper()
		{
			lock (syncRoot) groupMembers.Clear();
		}

		public void HandleBulkGroupMembershipUpdate()
		{
			lock (syncRoot)
			{
				memberships.Clear();
				foreach (Organization group in organizations.Where(o => o.IsADGroup))
				{
					var visited = new HashSet<Guid>();
					foreach (string member in Members(group.ObjectGuid, visited))
					{
						Employee employee = employees.FirstOrDefault(e => e.Active && string.Equals(e.DistinguishedName, member, StringComparison.OrdinalIgnoreCase));
						if (employee != null && !memberships.Any(m => m.Key == group.Id && m.Value == employee.Id))
							memberships.Add(new KeyValuePair<int, int>(group.Id, employee.Id));
					}
				}
				DiagnosticUtility.Runtime.TraceInformationData($"Group membership has been updated: {memberships.Count} members in {organizations.Count(o => o.IsADGroup)} groups.");
			}
		}

		// The member DNs of the group, and of the groups among them.
		IEnumerable<string> Members(Guid group, HashSet<Guid> visited)
		{
			if (!visited.Add(group))
				yield break;
			foreach (string member in groupMembers.Where(m => m.Key == group).Select(m => m.Value).ToList())
			{
				yield return member;
				Organization nested = organizations.FirstOrDefault(o => o.IsADGroup && string.Equals(o.DistinguishedName, member, StringComparison.OrdinalIgnoreCase));
				if (nested != null)
					foreach (string nestedMember in Members(nested.ObjectGuid, visited))
						yield return nestedMember;
			}
		}

		// The helper tables are the bulk path's; this store holds none.
		public void ClearHelperTables()
		{
		}

		public bool CheckedIfSqlTimeoutException(Exception ex) { return false; }
		public DataSet GenerateHelperDataTables() { throw NotServed(); }
		public void FillDataRow(DataRow row, IEnumerable<ADProperty> properties, DirectoryEntry de) { throw NotServed(); }
		public void BulkCopyTable(string tableName, DataTable table, IEnumerable<ADProperty> properties) { throw NotServed(); }
		public void MergeEmployees(UniqueKeyProperty uniqueKey) { throw NotServed(); }
		public void MergeOrganizations() { throw NotServed(); }
		public int FindConflictsBeforeMerging(UniqueKeyProperty uniqueKey, DateTimeOffset lastSyncAt) { throw NotServed(); }
		public void ClearOldConflictingRows(int numberOfCyclesToStore) { throw NotServed(); }
	}
}
