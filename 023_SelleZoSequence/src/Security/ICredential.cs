namespace SelleZo.Sequence.Security
{
    using System;

    /// <summary>
    /// Contract for credential.
    /// </summary>
    public interface ICredential
    {
        /// <summary>
        /// Gets credential id.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Gets or sets credential name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets credential display name.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Converts credential to credential definition.
        /// </summary>
        /// <returns> Credential definition. </returns>
        CredentialDefinition ConvertToCredentialDefinition();
    }
}
