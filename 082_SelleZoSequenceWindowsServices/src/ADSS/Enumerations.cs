using System;

namespace SelleZo.Sequence.WindowsServices.ADSS
{
	/// <summary>
	/// The possible classes that may exist in the Active Directory
	/// </summary>
	public enum ADClassType : byte
	{
		/// <summary>
		/// user supports LDAP queries in AD, see SelleZo.Sequence.WindowsServices.ADSS.ActiveDirectoryQuery
		/// </summary>
		User = 0,

		/// <summary>
		/// organizationalUnit supports LDAP queries in AD, see SelleZo.Sequence.WindowsServices.ADSS.ActiveDirectoryQuery
		/// </summary>
		Organization = 1,
	}

	/// <summary>
	/// Selects how the service authenticates against Azure AD: a client secret or a certificate
	/// thumbprint.
	/// </summary>
	public enum AzureIdentificationType : byte
	{
		ClientSecretKey,
		CertificateThumbprint,
	}

	/// <summary>
	/// Numeric values may be stored or compared as integers, so existing values should not be
	/// renumbered.
	/// </summary>
	public enum Action
	{
		Insert = 0,
		Update = 1,
		Delete = 2
	}

	public enum DebugState
	{
		Off = 0,
		On = 1
	}

	public enum ServiceState : byte
	{
		Stopped = 0,
		Running = 1,
		Failed = 2,
		Completed = 3
	}

	/// <summary>
	/// Values are bit flags; a key check can test each bit separately.
	/// </summary>
	[Flags]
	public enum UniqueKeyProperty
	{
		objectGuid = 1,
		domainUserName = 2,
		/// <summary>
		/// Equals the two flags combined, so both the object GUID and the domain user name identify
		/// a record.
		/// </summary>
		Both = 3 // objectGuid | domainUserName
	}
}
