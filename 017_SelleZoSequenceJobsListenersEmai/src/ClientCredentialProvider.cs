using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Graph;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Jobs.Listeners.Email.GraphApi
{
    /// <summary>
    /// The ClientCredentialProvider class.
    /// </summary>
    sealed class ClientCredentialProvider : IAuthenticationProvider
    {
        private readonly ITokenBasedCredential tokenBasedCredential;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientCredentialProvider"/> class.
        /// </summary>
        internal ClientCredentialProvider(ITokenBasedCredential tokenBasedCredential)
        {
            this.tokenBasedCredential = tokenBasedCredential;
        }

        /// <summary>
        /// Authenticates request asynchronously.
        /// </summary>
        /// <param name="httpRequestMessage">The <see cref="HttpRequestMessage"/>.</param>
        public Task AuthenticateRequestAsync(HttpRequestMessage httpRequestMessage)
        {
            // Runs for every outgoing request and asks the credential for a token each time. Reuse
            // or refresh is left to the credential.
            return Task.Run(() =>
            {
                var token = this.tokenBasedCredential.GetToken();

                // Append the access token to the request.
                httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

                return;
            });
        }
    }
}
