namespace SelleZo.Sequence.Security
{
    using System.Net;

    /// <summary>
    /// Network credential based credential contract.
    /// </summary>
    public interface INetworkCredentialBasedCredential : ICredential
    {
        /// <summary>
        /// Converts credential to network credential object.
        /// </summary>
        /// <returns> Network credential object. </returns>
        NetworkCredential ToNetworkCredential();
    }
}
