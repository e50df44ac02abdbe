namespace SelleZo.Sequence.Obs
{
	/// <summary>
	/// Values after NotSet count up from 0, so Direct is 1, X2 is 2, X3 is 3 and Top is 4.
	/// </summary>
	public enum EscalationLevel : int
	{
		NotSet = 0,
		Direct,
		X2, 
		X3,
		Top
	}

	/// <summary>
	/// Byte-backed status returned by user and flag updates when a licensed count would be
	/// exceeded.
	/// </summary>
	internal enum MemberUpdateStatus : byte
	{
		Success,
		LicensedUserNumberExceeded,
		LicensedDeveloperNumberExceeded,
		// No status came back from the store.
		Failed
	}

	public enum ObsChangeAction : int
	{
		UserUpdated,
		UserDeleted,
		UserMoved,
		GroupUpdated,
		GroupDeleted,
		GroupMoved,
		Recycled,
		UserTableSchemaChanged,
		GroupTableSchemaChanged,
		// Every user, or every organization, changed at once (the administration service's directory-property update).
		UserFlush,
		OrganizationFlush,
		// The directory synchronisation (part 083) changed the whole organisation at once.
		RefreshAll
	}

	public enum OrganizationRoleChangeAction : int
	{
		RoleUpdated,
		RoleDeleted,
		Recycled
	}

	public enum ObsSearchFilter : byte
	{
		Exact,
		StartsWith,
		EndsWith,
		Contains
	}

	public enum UserPasswordFormat : int
	{
		Clear,
		Encrypted,
		Hashed
	}

	public enum UserProfileSettingsChangeAction : int
	{
		UserProfileSettingsUpdated,
		UserProfileSettingsRemoved
	}
}
