/*
 * Holds one role assignment row for the security UI: a group (optionally with its children and a
 * role inside the group), a single user, an everyone entry, or group/user expressions. The
 * constructors build a row in one of two ways. Rows read from stored data, a RoleAssignment or a
 * RoleAssignmentElement start Unchanged, while rows built from explicit values start Detached.
 * Names are resolved through IObsService, and a row whose group, user or role can no longer be
 * found starts Deleted. Property setters report real changes through ChangeState. ToPrincipal and
 * ToRoleAssignmentElement turn the row back into access-control objects.
 */
using System;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Security.AccessControl.Activities;
using RoleAssignment = SelleZo.Sequence.Security.AccessControl.RoleAssignment;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	/// <summary>
	/// Marked Serializable, so every field, including the two SqExpression values and the state,
	/// has to stay serializable for the row to survive serialization.
	/// </summary>
	[Serializable]
	public sealed class RoleAssignmentData
	{
		private long id;

		private int roleInternalId;

		private bool includeChildren;

		private int? groupId;

		private string groupName;

		private string groupPath;

		private int? roleInGroupId;

		private string roleInGroupName;

		private int? employeeId;

		private string employeeName;

		private string employeeEmail;

		private SqExpression groupExpression;

		private SqExpression userExpression;

		/// <summary>
		/// Change-tracking state, readable through State and moved only by ChangeState and the
		/// constructors.
		/// </summary>
		private RoleAssignmentDataState state;

		private int? assignedByUserId;

		private long? assignedByActivityInstanceId;

		public long Id
		{
			get
			{
				return this.id;
			}
			private set
			{
				this.id = value;
			}
		}

		public int RoleInternalId
		{
			get
			{
				return this.roleInternalId;
			}
			private set
			{
				this.roleInternalId = value;
			}
		}

		public bool IncludeChildren
		{
			get
			{
				return this.includeChildren;
			}
			set
			{
				// Assigning the current value again is a no-op, so State moves to Modified only on
				// a real change.
				if (this.includeChildren != value)
				{
					// ChangeState runs before the field is written, and it decides by itself
					// whether the row's state may become Modified.
					ChangeState(RoleAssignmentDataState.Modified);
					this.includeChildren = value;
				}
			}
		}

		public int? GroupId
		{
			get
			{
				return this.groupId;
			}
			set
			{
				// Nullable.Equals treats two nulls as equal, so replacing null with null does not
				// mark the row Modified.
				if (!Nullable.Equals(this.groupId, value))
				{
					ChangeState(RoleAssignmentDataState.Modified);
					this.groupId = value;
				}
			}
		}

		public string GroupName
		{
			get
			{
				return this.groupName;
			}
			set
			{
				if (this.groupName != value)
				{
					ChangeState(RoleAssignmentDataState.Modified);
					this.groupName = value;
				}
			}
		}

		public string GroupPath
		{
			get
			{
				return this.groupPath;
			}
			set
			{
				if (this.groupPath != value)
				{
					ChangeState(RoleAssignmentDataState.Modified);
					this.groupPath = value;
				}
			}
		}

		public int? RoleInGroupId
		{
			get
			{
				return this.roleInGroupId;
			}
			set
			{
				if (!Nullable.Equals(this.roleInGroupId, value))
				{
					ChangeState(RoleAssignmentDataState.Modified);
					this.roleInGroupId = value;
				}
			}
		}

		public string RoleInGroupName
		{
			get
			{
				return this.roleInGroupName;
			}
			set
			{
				if (this.roleInGroupName != value)
				{
					ChangeState(RoleAssignmentDataState.Modified);
					this.roleInGroupName = value;
				}
			}
		}

		public int? EmployeeId
		{
			get
			{
				return this.employeeId;
			}
			set
			{
				if (!Nullable.Equals(this.employeeId, value))
				{
					ChangeState(RoleAssignmentDataState.Modified);
					this.employeeId = value;
				}
			}
		}

		public string EmployeeName
		{
			get
			{
				return this.employeeName;
			}
			set
			{
				if (this.employeeName != value)
				{
					ChangeState(RoleAssignmentDataState.Modified);
					this.employeeName = value;
				}
			}
		}

		public string EmployeeEmail
		{
			get
			{
				return this.employeeEmail;
			}
			set
			{
				if (this.employeeEmail != value)
				{
					ChangeState(RoleAssignmentDataState.Modified);
					this.employeeEmail = value;
				}
			}
		}

		public SqExpression GroupExpression
		{
			get
			{
				return this.groupExpression;
			}
			// Unlike the other editable properties, assigning an expression does not call
			// ChangeState, so State is left as it was.
			set
			{
				this.groupExpression = value;
			}
		}

		public SqExpression UserExpression
		{
			get
			{
				return this.userExpression;
			}
			set
			{
				this.userExpression = value;
			}
		}

		public int? AssignedByUserId
		{
			get
			{
				return this.assignedByUserId;
			}
			set
			{
				if (!Nullable.Equals(this.assignedByUserId, value))
				{
					ChangeState(RoleAssignmentDataState.Modified);
					this.assignedByUserId = value;
				}
			}
		}

		public long? AssignedByActivityInstanceId
		{
			get
			{
				return this.assignedByActivityInstanceId;
			}
			set
			{
				if (!Nullable.Equals(this.assignedByActivityInstanceId, value))
				{
					ChangeState(RoleAssignmentDataState.Modified);
					this.assignedByActivityInstanceId = value;
				}
			}
		}

		internal RoleAssignmentDataState State
		{
			get
			{
				return this.state;
			}
		}

		/// <summary>
		/// Parameterless construction leaves every field at its default and the row Detached.
		/// </summary>
		internal RoleAssignmentData()
		{
			this.state = RoleAssignmentDataState.Detached;
		}

		/// <summary>
		/// Builds a row from a stored data row whose Type column decides which other columns are
		/// read; columns of the other kind are never touched.
		/// </summary>
		internal RoleAssignmentData(IDataRow row)
		{
			this.id = row.Field<long>("Id");
			this.roleInternalId = row.Field<int>("RoleInternalId");
			// The four group types share the group columns. The two CompositeRole types add a role
			// inside the group, and the two WithChildren types set includeChildren.
			RoleAssignmentEntryType roleAssignmentEntryType = row.Field<RoleAssignmentEntryType>("Type");
			this.state = RoleAssignmentDataState.Unchanged;
			if (roleAssignmentEntryType == RoleAssignmentEntryType.Group || roleAssignmentEntryType == RoleAssignmentEntryType.GroupCompositeRole || roleAssignmentEntryType == RoleAssignmentEntryType.GroupWithChildren || roleAssignmentEntryType == RoleAssignmentEntryType.GroupWithChildrenCompositeRole)
			{
				this.groupId = row.Field<int?>("GroupId");
				this.groupName = row.Field<string>("GroupName");
				this.groupPath = row.Field<string>("GroupPath");
				// A null GroupName is taken to mean the referenced group no longer resolves, so
				// the row starts Deleted and not Unchanged.
				if (this.groupName == null)
				{
					this.state = RoleAssignmentDataState.Deleted;
				}
				if (roleAssignmentEntryType == RoleAssignmentEntryType.GroupCompositeRole || roleAssignmentEntryType == RoleAssignmentEntryType.GroupWithChildrenCompositeRole)
				{
					this.roleInGroupId = row.Field<int?>("RoleInGroupId");
					this.roleInGroupName = row.Field<string>("RoleInGroupName");
					// A missing role name only marks the row Deleted when a real id is present, so
					// an id of -1 or a null id is left Unchanged even though its name is null.
					if (this.roleInGroupId.HasValue && this.roleInGroupId.Value != -1 && this.roleInGroupName == null)
					{
						this.state = RoleAssignmentDataState.Deleted;
					}
				}
				if (roleAssignmentEntryType == RoleAssignmentEntryType.GroupWithChildren || roleAssignmentEntryType == RoleAssignmentEntryType.GroupWithChildrenCompositeRole)
				{
					this.includeChildren = true;
				}
			}
			else if (roleAssignmentEntryType == RoleAssignmentEntryType.User)
			{
				this.employeeId = row.Field<int?>("EmployeeId");
				this.employeeName = row.Field<string>("EmployeeName");
				this.employeeEmail = row.Field<string>("EmployeeEmail");
				// As with groups, a null EmployeeName starts the row Deleted.
				if (this.employeeName == null)
				{
					this.state = RoleAssignmentDataState.Deleted;
				}
			}
		}

		/// <summary>
		/// Builds a row from a RoleAssignment, taking id, role and type from its Entry and
		/// resolving display names live through IObsService.
		/// </summary>
		internal RoleAssignmentData(RoleAssignment roleAssignment, IServiceProviderEx provider)
		{
			IObsService service = provider.GetService<IObsService>();
			this.id = roleAssignment.Id;
			this.roleInternalId = roleAssignment.Entry.RoleInternalId;
			RoleAssignmentEntryType type = roleAssignment.Entry.Type;
			this.state = RoleAssignmentDataState.Unchanged;
			if (type == RoleAssignmentEntryType.Group || type == RoleAssignmentEntryType.GroupCompositeRole || type == RoleAssignmentEntryType.GroupWithChildren || type == RoleAssignmentEntryType.GroupWithChildrenCompositeRole)
			{
				this.groupId = roleAssignment.Entry.GroupId;
				// group.Value assumes a group entry always carries a GroupId; the lookup result
				// may be null, in which case name and path stay null and the row is flagged
				// Deleted.
				Group group = service.GetGroupById(this.groupId.Value);
				this.groupName = group?.DisplayName;
				this.groupPath = group?.Path;
				if (group == null)
				{
					this.state = RoleAssignmentDataState.Deleted;
				}
				if (type == RoleAssignmentEntryType.GroupCompositeRole || type == RoleAssignmentEntryType.GroupWithChildrenCompositeRole)
				{
					this.roleInGroupId = roleAssignment.Entry.RoleInGroupId;
					// The role inside the group is looked up by id, and its RoleTitle is the name
					// shown in the row.
					OrganizationRole organizationRoleById = service.GetOrganizationRoleById(this.roleInGroupId.Value);
					this.roleInGroupName = organizationRoleById?.RoleTitle;
					if (organizationRoleById == null)
					{
						this.state = RoleAssignmentDataState.Deleted;
					}
				}
				if (type == RoleAssignmentEntryType.GroupWithChildren || type == RoleAssignmentEntryType.GroupWithChildrenCompositeRole)
				{
					this.includeChildren = true;
				}
			}
			else if (type == RoleAssignmentEntryType.User)
			{
				this.employeeId = roleAssignment.Entry.UserId;
				User user = service.GetUserByUserId(this.employeeId.Value);
				this.employeeName = user?.DisplayName;
				this.employeeEmail = user?.Email;
				// A user that exists but is inactive is treated like a missing one, so the row
				// starts Deleted while its name and email are still filled in.
				if (user == null || !user.IsActive)
				{
					this.state = RoleAssignmentDataState.Deleted;
				}
			}
		}

		/// <summary>
		/// Builds a row from a RoleAssignmentElement, which carries no id of its own, so one is
		/// made from the current UTC tick count.
		/// </summary>
		internal RoleAssignmentData(RoleAssignmentElement roleAssignment, int roleId, IServiceProviderEx provider)
		{

			IObsService obsService = provider.GetService<IObsService>();
			this.state = RoleAssignmentDataState.Unchanged;
			// Two rows built by back-to-back calls read different tick values because of the pause
			// that follows.
			this.id = DateTimeOffset.UtcNow.Ticks;
			System.Threading.Thread.Sleep(1); // Have some delay to avoid RoleAssignmentData Id collision.
			this.roleInternalId = roleId;
			this.groupId = roleAssignment.GroupId;
			this.employeeId = roleAssignment.UserId;
			this.groupExpression = roleAssignment.GroupExpression;
			this.userExpression = roleAssignment.UserExpression;
			// IncludeChildren, both expressions and both ids are copied as they are; only the
			// names below come from lookups.
			this.includeChildren = roleAssignment.IncludeChildren;
			// A group id takes precedence: when both GroupId and UserId are set, only the group is
			// resolved and the employee name and email stay null.
			if (this.groupId.HasValue)
			{
				Group group = obsService.GetGroupById(this.groupId.Value);
				this.groupName = group?.DisplayName;
				this.groupPath = group?.Path;
				if (group == null)
				{
					this.state = RoleAssignmentDataState.Deleted;
				}
			}
			else if (this.employeeId.HasValue)
			{
				User user = obsService.GetUserByUserId(this.employeeId.Value);
				this.employeeName = user?.DisplayName;
				this.employeeEmail = user?.Email;
				if (user == null || !user.IsActive)
				{
					this.state = RoleAssignmentDataState.Deleted;
				}
			}
			// The role inside the group is resolved by name, not by id. The cast throws
			// InvalidCastException if the service does not implement IObsService3. An unknown name
			// leaves roleInGroupId null and marks the row Deleted.
			if (!string.IsNullOrEmpty(roleAssignment.RoleInGroupName))
			{
				OrganizationRole organizationRoleByName = ((IObsService3)obsService).GetOrganizationRoleByName(roleAssignment.RoleInGroupName);
				this.roleInGroupId = organizationRoleByName?.RoleId;
				this.roleInGroupName = organizationRoleByName?.RoleTitle;
				if (organizationRoleByName == null)
				{
					this.state = RoleAssignmentDataState.Deleted;
				}
			}
		}

		/// <summary>
		/// Builds a Detached row from loose values, keeping only the arguments that match the type.
		/// For example, for User the group arguments are dropped, and for Group any roleInGroupId
		/// passed in is ignored.
		/// </summary>
		internal RoleAssignmentData(long id, int roleInternalId, RoleAssignmentEntryType type, int? groupId = null, string groupName = null, string groupPath = null, int? roleInGroupId = null, string roleInGroupName = null, int? assignedUserId = null, string employeeName = null, string employeeEmail = null)
		{
			this.id = id;
			this.roleInternalId = roleInternalId;
			if (type == RoleAssignmentEntryType.Group || type == RoleAssignmentEntryType.GroupCompositeRole || type == RoleAssignmentEntryType.GroupWithChildren || type == RoleAssignmentEntryType.GroupWithChildrenCompositeRole)
			{
				this.groupId = groupId;
				this.groupName = groupName;
				this.groupPath = groupPath;
				if (type == RoleAssignmentEntryType.GroupCompositeRole || type == RoleAssignmentEntryType.GroupWithChildrenCompositeRole)
				{
					this.roleInGroupId = roleInGroupId;
					this.roleInGroupName = roleInGroupName;
				}
				if (type == RoleAssignmentEntryType.GroupWithChildren || type == RoleAssignmentEntryType.GroupWithChildrenCompositeRole)
				{
					this.includeChildren = true;
				}
			}
			else if (type == RoleAssignmentEntryType.User)
			{
				this.employeeId = assignedUserId;
				this.employeeName = employeeName;
				this.employeeEmail = employeeEmail;
			}
			// The state is set last, so whatever branch ran, the row starts Detached until
			// ChangeState moves it.
			this.state = RoleAssignmentDataState.Detached;
		}

		/// <summary>
		/// A new, empty row of a role (the expression grids' insert), detached until added.
		/// </summary>
		internal RoleAssignmentData(long id, int roleInternalId, bool includeChildren)
		{
			this.id = id;
			this.roleInternalId = roleInternalId;
			this.includeChildren = includeChildren;
			this.state = RoleAssignmentDataState.Detached;
		}

		/// <summary>
		/// Copies every value as given, with no lookups or type filtering, and leaves the row
		/// Detached.
		/// </summary>
		internal RoleAssignmentData(long id, int roleInternalId, bool includeChildren, int? groupId, string groupName, string groupPath, int? roleInGroupId, string roleInGroupName, int? employeeId, string employeeName, string employeeEmail, SqExpression groupExpression, SqExpression userExpression)
		{
			this.id = id;
			this.roleInternalId = roleInternalId;
			this.groupId = groupId;
			this.groupName = groupName;
			this.groupPath = groupPath;
			this.roleInGroupId = roleInGroupId;
			this.roleInGroupName = roleInGroupName;
			this.includeChildren = includeChildren;
			this.employeeId = employeeId;
			this.employeeName = employeeName;
			this.employeeEmail = employeeEmail;
			this.groupExpression = groupExpression;
			this.userExpression = userExpression;
			this.state = RoleAssignmentDataState.Detached;
		}

		/// <summary>
		/// Applies a requested state transition, refusing any transition that does not fit the
		/// row's current state. The state whose underlying value is zero never moves to Modified,
		/// Deleted or Unchanged through this method.
		/// </summary>
		internal void ChangeState(RoleAssignmentDataState state)
		{
			if (state == RoleAssignmentDataState.Modified)
			{
				// Added and Deleted rows stay as they are on edit, so a new row that is edited
				// remains Added, and a row already marked Deleted is not brought back by an edit.
				if (this.state != 0 && this.state != RoleAssignmentDataState.Added && this.state != RoleAssignmentDataState.Deleted)
				{
					this.state = RoleAssignmentDataState.Modified;
				}
			}
			else if (state == RoleAssignmentDataState.Added)
			{
				// The row becomes Added unless it is already Modified or Deleted.
				if (state != RoleAssignmentDataState.Unchanged && this.state != RoleAssignmentDataState.Modified && this.state != RoleAssignmentDataState.Deleted)
				{
					this.state = RoleAssignmentDataState.Added;
				}
			}
			else if (state == RoleAssignmentDataState.Deleted)
			{
				if (this.state != 0)
				{
					this.state = RoleAssignmentDataState.Deleted;
				}
			}
			else if (state == RoleAssignmentDataState.Unchanged && this.state != 0)
			{
				this.state = RoleAssignmentDataState.Unchanged;
			}
		}

		/// <summary>
		/// Chooses the principal in a fixed order: user, then group, then everyone. For example,
		/// EmployeeId 5 together with GroupId 7 yields a user principal for 5, and the group is
		/// ignored.
		/// </summary>
		public PrincipalReference ToPrincipal()
		{
			if (this.EmployeeId.HasValue)
			{
				return new UserPrincipalReference(this.EmployeeId.Value);
			}
			if (this.GroupId.HasValue)
			{
				// RoleInGroupId is passed as it is, so a null id gives a group principal with no
				// role inside the group.
				return new GroupPrincipalReference(this.GroupId.Value, this.IncludeChildren, this.RoleInGroupId);
			}
			// Everyone is returned only when no id and no expression is set. A row with just an
			// expression reaches the NotSupportedException.
			if (!this.EmployeeId.HasValue && !this.GroupId.HasValue && this.GroupExpression == null && this.UserExpression == null)
			{
				return new EveryonePrincipalReference();
			}
			throw new NotSupportedException();
		}

		/// <summary>
		/// Rebuilds the stored element. The row keeps the role inside the group by id, but the
		/// element needs its name, so the id is looked up again here.
		/// </summary>
		internal RoleAssignmentElement ToRoleAssignmentElement(Guid roleId, IServiceProviderEx provider)
		{
			IObsService service = provider.GetService<IObsService>();
			OrganizationRole organizationRole = null;
			if (this.roleInGroupId.HasValue)
			{
				organizationRole = service.GetOrganizationRoleById(this.roleInGroupId.Value);
			}
			// If the role id no longer resolves, RoleInGroupName is written as null. The element
			// stores RoleName, which the element-based constructor reads back by name, while the
			// row itself shows RoleTitle.
			return new RoleAssignmentElement
			{
				RoleId = roleId,
				GroupId = this.groupId,
				UserId = this.employeeId,
				GroupExpression = this.groupExpression,
				UserExpression = this.userExpression,
				IncludeChildren = this.includeChildren,
				RoleInGroupName = organizationRole?.RoleName
			};
		}

		public override string ToString()
		{
			// Lists names and expressions for display or logging. Group and employee ids, group
			// path and email are not included.
			return $"Id: {Id}, RoleInternalId: {RoleInternalId}, GroupName: {GroupName}, GroupExpression: {GroupExpression}, IncludeChildren: {IncludeChildren}, RoleInGroupName: {RoleInGroupName}, EmployeeName: {EmployeeName}, UserExpression: {UserExpression}";
		}
	}
}
