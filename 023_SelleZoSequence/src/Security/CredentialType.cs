namespace SelleZo.Sequence.Security
{
    using System;

    /// <summary>
    /// Credential type definition.
    /// </summary>
    [Serializable]
    public enum CredentialType : byte
    {
        /// <summary>
        /// Credential type is not defined.
        /// </summary>
        None = 0,
        /// <summary>
        /// Application credential is used.
        /// </summary>
        Application,
        /// <summary>
        /// Integrated security.
        /// </summary>
        Impersonated,
        /// <summary>
        /// User name and password from the credential store are provided.
        /// </summary>
        Store,
    }
}
