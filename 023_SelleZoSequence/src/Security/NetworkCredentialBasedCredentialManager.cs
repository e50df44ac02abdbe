/*
 * Base for credential managers that configure a TCofigurable object, synchronously or
 * asynchronously, from a network-credential-based credential that subclasses read through the
 * protected Credential property.
 */
using System.Threading.Tasks;

namespace SelleZo.Sequence.Security
{
    public abstract class NetworkCredentialBasedCredentialManager<TCofigurable> : ICredentialManager<TCofigurable> 
        where TCofigurable : class
    {
        /// <summary>
        /// CredentialManagerProvider creates managers by reflection with the credential as the only
        /// argument, so derived classes need a constructor of that shape.
        /// </summary>
        protected NetworkCredentialBasedCredentialManager(INetworkCredentialBasedCredential credential)
        {
            Credential = credential;
        }

        protected INetworkCredentialBasedCredential Credential { get; private set; }

        public abstract void Configure(TCofigurable configurable);

        public abstract Task ConfigureAsync(TCofigurable configurable);
    }
}
