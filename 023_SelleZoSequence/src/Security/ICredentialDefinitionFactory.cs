namespace SelleZo.Sequence.Security
{
    using System;

    /// <summary>
    /// Credential definition factory contract.
    /// </summary>
    public interface ICredentialDefinitionFactory
    {
        /// <summary>
        /// Credential definition type.
        /// </summary>
        Type DefinitionType { get; }

        /// <summary>
        /// Creates credential.
        /// </summary>
        /// <param name="credentialDefinition"> Credential definition. </param>
        /// <returns> Credential object. </returns>
        ICredential Create(CredentialDefinition credentialDefinition);

        /// <summary>
        /// Creates new credential object.
        /// </summary>
        /// <returns> New credential object. </returns>
        ICredential CreateNew();
    }
}
