namespace SelleZo.Sequence.Security
{
	/// <summary>
	/// Lets the component controller create username/password definitions, either wrapping a stored
	/// CredentialDefinition or starting from an empty one.
	/// </summary>
	internal sealed class UserNamePasswordCredentialDefinitionFactory : CredentialDefinitionFactory
	{
		/// <summary>
		/// Gets the type of the definition.
		/// </summary>
		/// <value>
		/// The type of the definition.
		/// </value>
		protected override System.Type DefinitionType
		{
			get { return typeof (UsernamePasswordCredentialDefinition); }
		}

		/// <summary>
		/// Creates a definition instance.
		/// </summary>
		/// <param name="credentialDefinition"></param>
		/// <returns>
		/// A definition instance.
		/// </returns>
		protected override ICredential Create(CredentialDefinition credentialDefinition)
		{
			return new UsernamePasswordCredentialDefinition(credentialDefinition);
		}

		/// <summary>
		/// Creates a new definition instance.
		/// </summary>
		/// <returns></returns>
		protected override ICredential CreateNew()
		{
			return new UsernamePasswordCredentialDefinition();
		}
	}
}
