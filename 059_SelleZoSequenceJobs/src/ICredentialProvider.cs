namespace SelleZo.Sequence.Jobs
{
    using System.Net;

    /// <summary>
    /// Resolves named credentials for jobs.
    /// </summary>
    public interface ICredentialProvider
    {
        NetworkCredential GetCredential(string credentialName);

        /// <summary>
        /// Gets the specified credential.
        /// </summary>
        T GetCredential<T>(string credentialName);
    }
}
