/*
 * Holds a named credential made of a user name, a password kept encrypted, and an optional
 * credential string and type, and loads such credentials from a system data table reached through
 * the workflow definition service. Lookups by name or id scan that table's rows and turn a match
 * into a definition that is cached on the row's State and marked read-only, so callers share one
 * instance per row. Setters throw on these cached instances, and Clone gives a writable copy to
 * edit. The password is decrypted only when building a NetworkCredential or logging on for a user
 * token, after the user name is split into domain and user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Security;
using System.Runtime.InteropServices;
using System.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.Utility;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Security
{
	[Serializable]
	public sealed class CredentialDefinition : ISystemDefinitionObject
	{
		public static readonly Guid TableDataSourceGuid = new Guid("BC9CCEE9-80B9-40b3-AA7F-28705327440D");
		private const uint LOGON32_LOGON_INTERACTIVE = 2;

		private const uint LOGON32_PROVIDER_DEFAULT = 0;

		private Guid id;
		private string name;
		private string username;
		private string password;
		private string credentialString;
		private readonly string credentialType;

		private bool isReadOnly;

		internal CredentialDefinition(string name, string userName, string password)
			: this(Guid.NewGuid(), name, userName, password, false)
		{
		}

		internal CredentialDefinition(string name, string userName, string password, string credentialString, string credentialType)
			: this(Guid.NewGuid(), name, userName, password, credentialString, credentialType, false)
		{
		}

		internal CredentialDefinition(Guid id, string name, string userName, string password)
			: this(id, name, userName, password, false)
		{
		}

		internal CredentialDefinition(Guid id, string name, string userName, string password, bool isEncrypted)
		{
			this.id = id;
			this.name = name;
			this.username = userName;
			// Values read from storage pass isEncrypted as true so they are not encrypted twice;
			// clear text from other callers goes through Cryptography.Encrypt.
			this.password = isEncrypted ? password : Cryptography.Encrypt(password);
		}

		internal CredentialDefinition(Guid id, string name, string userName, string password, string credentialString, string credentialType, bool isEncrypted)
			: this(id, name, userName, password, isEncrypted)
		{
			this.credentialString = credentialString;
			this.credentialType = credentialType;
		}

		[DataBinding("fldGuid")]
		public Guid Id
		{
			get { return id; }
		}

		[DataBinding("fldName")]
		public string Name
		{
			get { return name; }
			set
			{
				ValidateState();
				name = value;
			}
		}

		[DataBinding("fldUserName")]
		public string UserName
		{
			get { return username; }
			set
			{
				ValidateState();
				username = value;
			}
		}

		[DataBinding("fldPassword")]
		public string Password
		{
			// Returns the stored encrypted text; there is no setter, so a new password must go
			// through SetPassword, which encrypts it.
			get { return password; }
		}

		[DataBinding("fldCredentialString")]
		public string CredentialString
		{
			get { return credentialString; }
			set
			{
				ValidateState();
				credentialString = value;
			}
		}

		[DataBinding("fldCredentialType")]
		internal string CredentialType
		{
			// A null or empty stored type is reported as the assembly-qualified name of
			// UsernamePasswordCredentialDefinition.
			get { return String.IsNullOrEmpty(credentialType) ? typeof(UsernamePasswordCredentialDefinition).AssemblyQualifiedName : credentialType; }
		}

		/// <summary>
		/// Returns credential definition type.
		/// </summary>
		public Type CredentialDefinitionType
		{
			get
			{
				Type definitionType = null;

				if (!String.IsNullOrEmpty(credentialType))
				{
					// Passing false makes GetType return null instead of throwing for a name it
					// cannot resolve, so an unknown type also falls back to
					// UsernamePasswordCredentialDefinition below.
					definitionType = Type.GetType(credentialType, false);
				}

				return definitionType ?? typeof(UsernamePasswordCredentialDefinition);
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return isReadOnly;
			}
		}

		public void SetPassword(string clearTextPassword)
		{
			ValidateState();

			password = Cryptography.Encrypt(clearTextPassword);
		}

		[Obsolete("This method will be removed in future versions")]
		public NetworkCredential ToNetworkCredential()
		{
			string username;
			string domain;
			GetUsernameAndDomain(out username, out domain);
			// Decryption happens on every call, from the encrypted Password value.
			return new NetworkCredential(username, Cryptography.Decrypt(Password), domain);
		}

		[Obsolete("This method will be removed in future versions")]
		public SafeHandle ToUserToken()
		{
			string username;
			string domain;
			GetUsernameAndDomain(out username, out domain);
			SafeCloseHandle token;
			// On failure the last Win32 error code is wrapped in a Win32Exception; on success the
			// logon token handle is returned to the caller.
			if (!NativeMethods.LogonUser(username, domain, Cryptography.Decrypt(Password), LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out token))
			{
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
			return token;
		}

		internal void SetReadOnly(bool readOnly)
		{
			this.isReadOnly = readOnly;
		}

		private void ValidateState()
		{
			// Definitions returned by the lookups are cached and read-only, so every setter and
			// SetPassword throws on them; edit a Clone instead.
			if (IsReadOnly)
			{
				throw ThrowUtil.OperationOnReadOnlyItem();
			}
		}

		private void GetUsernameAndDomain(out string username, out string domain)
		{
			username = null;
			domain = null;
			var fullUserName = UserName;
			var domainseparatorindex = fullUserName.IndexOf('\\');
			if (domainseparatorindex == -1)
				domainseparatorindex = fullUserName.IndexOf('/');
			if (domainseparatorindex != -1)
			{
				domain = fullUserName.Substring(0, domainseparatorindex);
				username = fullUserName.Substring(domainseparatorindex + 1);
			}
			else
			{
				username = fullUserName;
			}
		}

		public static CredentialDefinition GetCredential(IServiceProvider provider, string name)
		{
			CredentialDefinition cred;
			// Unlike TryGetCredential, a missing name is an error here rather than a false result.
			if (!TryGetCredential(provider, name, out cred))
			{
				throw ThrowUtil.CredentialDefinitionDoesNotExist(name);
			}
			return cred;
		}

		public static bool TryGetCredential(IServiceProvider provider, string name, out CredentialDefinition definition)
		{
			// Names compare case-insensitively, and the first matching row wins if several rows
			// share a name.
			definition = GetCredential(provider,
				dr => string.Compare(dr.Field<string>("fldName"), name, true) == 0);
			return definition != null;
		}

		internal static CredentialDefinition GetCredential(IServiceProvider provider, Guid id)
		{
			// A missing id gives null rather than an exception.
			return GetCredential(provider, dr => dr.Field<Guid>("fldGuid") == id);
		}

		public static IEnumerable<CredentialDefinition> GetCredentials(IServiceProvider provider)
		{
			var result = new List<CredentialDefinition>();

			var rows = GetCredentialsDataRows(provider);
			if (rows != null)
				foreach (var dataRow in rows)
				{
					result.Add(DataRowToCredentialDefinition(dataRow));
				}

			// The list is filled before sorting, so OrderBy runs over converted definitions, each
			// being the cached read-only instance for its row.
			return result.OrderBy(q => q.Name);
		}

		private static IEnumerable<SystemDataRow> GetCredentialsDataRows(IServiceProvider provider)
		{
			// The provider must supply IWorkflowDefinitionService. The table is fetched by
			// TableDataSourceGuid, and only rows that are SystemDataRow are kept.
			IWorkflowDefinitionService wfService = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
			var manager = wfService.DataManager;

			DataTable table;
			manager.GetDataTable(TableDataSourceGuid, out table);
			return table.AsEnumerable().OfType<SystemDataRow>();
		}

		private static CredentialDefinition GetCredential(IServiceProvider provider, Func<SystemDataRow, bool> selectPredicate)
		{
			CredentialDefinition credentialDefinition = null;

			var row = GetCredentialsDataRows(provider).FirstOrDefault(selectPredicate);
			if (row != null)
			{
				credentialDefinition = DataRowToCredentialDefinition(row);
			}

			return credentialDefinition;
		}

		private static CredentialDefinition DataRowToCredentialDefinition(SystemDataRow row)
		{
			// State is read once without the lock and then again under the row's SyncRoot. Two
			// threads converting the same row therefore end up sharing one cached definition.
			var definition = (CredentialDefinition)row.State;
			if (definition == null)
			{
				lock (row.SyncRoot)
				{
					definition = (CredentialDefinition)row.State;
					if (definition == null)
					{
						// The row already holds the encrypted password, hence the final true.
						var newDefinition = new CredentialDefinition(
							row.Field<Guid>("fldGuid"),
							row.Field<string>("fldName"),
							row.Field<string>("fldUserName"),
							row.Field<string>("fldPassword"),
							row.Field<string>("fldCredentialString"),
							row.Field<string>("fldCredentialType"),
							true);

						// Mark as readonly
						newDefinition.SetReadOnly(true);

						// Cache instance
						row.State = newDefinition;

						definition = newDefinition;
					}
				}
			}

			return definition;
		}

		public object Clone()
		{
			// MemberwiseClone copies the fields shallowly, including the encrypted password. Only
			// the clone is made writable; the cached original stays read-only.
			var clone = this.MemberwiseClone();

			((CredentialDefinition)clone).SetReadOnly(false);

			return clone;
		}

		public override string ToString()
		{
			// The password is left out of the text.
			return string.Format("{0}, {1}, {2}", GetType(), Name, UserName);
		}
	}

}
