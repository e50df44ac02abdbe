namespace SelleZo.Sequence.Security
{
    using System.Threading.Tasks;

    /// <summary>
    /// Credential manager management contract.
    /// </summary>
    /// <typeparam name="TConfigurable"> Configurable source type. </typeparam>
    public interface ICredentialManager<TConfigurable>
        where TConfigurable : class
    {
        /// <summary>
        /// Configures credential manager with specified configurable source.
        /// </summary>
        /// <param name="configurable"> Configurable source. </param>
        void Configure(TConfigurable configurable);

        /// <summary>
        /// Configures credential manager with specified configurable source.
        /// </summary>
        /// <param name="configurable"> Configurable source. </param>
        /// <returns> Task for asynchronous configuration. </returns>
        Task ConfigureAsync(TConfigurable configurable);
    }
}
