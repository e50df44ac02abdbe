/*
 * Represents a stored username and password credential that is edited through its Username and
 * Password properties. It can be turned back into a CredentialDefinition or a NetworkCredential.
 * Loading the type registers, from an embedded XML resource list, which credential manager type
 * handles which configurable type for this credential. Type names in that list are resolved by
 * GetTypeByFullyQualifiedName, and entries that fail to resolve are traced and skipped.
 */
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Security
{
	using System;
	using System.ComponentModel;
	using System.Linq;

	using SelleZo.Sequence.Diagnostics;
	using SelleZo.Sequence.Security.Properties;

	/// <summary>
	/// Username and password credential definition
	/// </summary>
	[Serializable]
	[DisplayName("Username Password")]
	[ComponentController(typeof(UserNamePasswordCredentialDefinitionFactory), typeof(ICredentialDefinitionFactory))]
	[Designer("SelleZo.Sequence.Design.Web.UI.Security.Credentials.UsernamePasswordCredentialDefinitionDesigner", typeof(IWebDesigner))]
	public sealed class UsernamePasswordCredentialDefinition : CredentialDefinitionBase, INetworkCredentialBasedCredential, ICredential
	{
		#region Private Fields

		private static readonly string typeName;

		#endregion

		#region Static CTOR

		/// <summary>
		/// Runs once, before the type is first used; a missing or empty manager list only traces a
		/// warning and registers nothing.
		/// </summary>
		static UsernamePasswordCredentialDefinition()
		{
			typeName = typeof(UsernamePasswordCredentialDefinition).AssemblyQualifiedName;
			var clientCredentialManagersList = GetClientCredentialManagersInfo("SelleZo.Sequence.Resources.UsernamePasswordClientCredentialManagers.xml");

			if (clientCredentialManagersList?.ClientCredentialManagers == null || clientCredentialManagersList.ClientCredentialManagers.Any() == false)
			{
				DiagnosticUtility.Runtime.TraceWarning(
					"UsernamePasswordCredentialDefinition.CTOR - no credential managers information found", null);
				return;
			}

			foreach (ClientCredentialManagerInfo managerInfo in clientCredentialManagersList.ClientCredentialManagers)
			{
				Type configurableType = GetTypeByFullyQualifiedName(managerInfo.ConfigurableType);
				Type managerType = GetTypeByFullyQualifiedName(managerInfo.ManagerType);

				// An unresolved type skips only that entry; the remaining entries are still
				// registered.
				if (configurableType == null || managerType == null)
				{
					DiagnosticUtility.Runtime.TraceWarning(string.Format(
						"{0}.CTOR - invalid credential manager information! ConfigurableType: {1}, ManagerType: {2}, ConfigurableType Is Null: {3}, ManagerType Is Null: {4}",
						nameof(UsernamePasswordCredentialDefinition),
						managerInfo.ConfigurableType,
						managerInfo.ManagerType,
						configurableType == null,
						managerType == null), null);

					continue;
				}

				CredentialManagerProvider.Instance.RegisterType(typeof(UsernamePasswordCredentialDefinition), configurableType, managerType);
			}
		}

		#endregion

		#region Internal CTOR

		internal UsernamePasswordCredentialDefinition(CredentialDefinition credentialDefinition)
			: base(credentialDefinition)
		{
			// Copies the stored values into the editable properties; later edits change only these
			// properties until ConvertToCredentialDefinition writes them into a clone.
			this.Username = this.Definition.UserName;
			this.Password = this.Definition.Password;
		}

		/// <summary>
		/// Creates an empty definition identified by this type's assembly-qualified name.
		/// </summary>
		internal UsernamePasswordCredentialDefinition() : base(typeName)
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the username.
		/// </summary>
		/// <value>
		/// The username.
		/// </value>
		[LocalizedDisplayName(
			"UsernameCredentialDefinition_Username_DisplayName",
			NameResourceType = typeof(Resources))]
		[LocalizedDescription(
			"UsernameCredentialDefinition_Username_Description",
			DescriptionResourceType = typeof(Resources))]
		public string Username { get; set; }

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		[LocalizedDisplayName(
			"UsernameCredentialDefinition_Password_DisplayName",
			NameResourceType = typeof(Resources))]
		[LocalizedDescription(
			"UsernameCredentialDefinition_Password_Description",
			DescriptionResourceType = typeof(Resources))]
		public string Password { get; set; }

		#endregion

		#region Overrides

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Example: Name "Mail" with a null Username gives "Mail ()", since concatenating null
			// adds nothing.
			return this.Name + " (" + this.Username + ")";
		}

		#endregion

		#region Protected Methods and Properties

		/// <summary>
		/// Gets the display name.
		/// </summary>
		/// <value>
		/// The display name.
		/// </value>
		protected override string DisplayName
		{
			get
			{
				return this.Name + " (" + this.Username + ")";
			}
		}

		/// <summary>
		/// Converts to credential definition.
		/// </summary>
		/// <returns></returns>
		protected override CredentialDefinition ConvertToCredentialDefinition()
		{
			// Works on a clone so the wrapped Definition stays unchanged; the password goes
			// through SetPassword rather than a property.
			var credentialDefinition = (CredentialDefinition) this.Definition.Clone();
			credentialDefinition.Name = this.Name;
			credentialDefinition.SetPassword(this.Password);
			credentialDefinition.UserName = this.Username;
			return credentialDefinition;
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Gets the type by its fully qualified name.
		/// </summary>
		/// <param name="fullyQualifiedName">Name of the fully qualified.</param>
		/// <returns>The type containing the specified fully qualified name.</returns>
		public static Type GetTypeByFullyQualifiedName(string fullyQualifiedName)
		{
			// try the Type.GetType first
			Type result = Type.GetType(fullyQualifiedName);
			if (result != null)
			{
				return result;
			}

			// Type.GetType only finds assembly-qualified names or types in the calling assembly
			// and core library, so each loaded assembly is then searched by full name and the
			// first match wins; null means no loaded assembly defines it.
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				result = assembly.GetType(fullyQualifiedName);
				if (result != null)
				{
					return result;
				}
			}

			return null;
		}

		#endregion

		#region INetworkCredentialBasedCredential

		/// <summary>
		/// Converts to network credential.
		/// </summary>
		/// <returns></returns>
		System.Net.NetworkCredential INetworkCredentialBasedCredential.ToNetworkCredential()
		{
			// Built from the stored Definition, not from the Username and Password properties, so
			// edits to those properties are not reflected here.
			return this.Definition.ToNetworkCredential();
		}

		#endregion
	}
}
