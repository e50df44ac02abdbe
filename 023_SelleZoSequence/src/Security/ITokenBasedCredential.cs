namespace SelleZo.Sequence.Security
{
    using System.Threading.Tasks;

    /// <summary>
    /// \brief Defines contract for token based credential.
    /// </summary>
    public interface ITokenBasedCredential
    {
        /// <summary>
        /// \brief Gets token.
        /// </summary>
        /// <returns> Token string. </returns>
        string GetToken();

        /// <summary>
        /// \brief Gets token asynchronously.
        /// </summary>
        /// <returns> Token string. </returns>
        Task<string> GetTokenAsync();
    }
}
