/*
 * Turns a stored credential definition into an application token source. GetTokenAsync reads the
 * endpoint and scope from the credential string, posts a client-credentials form to the endpoint,
 * and returns the access_token from the JSON reply. The factory builds instances either around a
 * stored definition or through the parameterless constructor. The definition is saved back
 * unchanged. One HttpClient is shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.IdentityModel.OAuth
{
    /// <summary>
    /// A credential that signs in as an application with the OAuth 2.0 client-credentials grant
    /// (the core's credential factory loads it by name, the Graph mail listener asks it for a bearer
    /// token). The stored credential's user name is the client id, its
    /// password the client secret, its credential string "TokenEndpoint=…;Scope=…".
    /// </summary>
    [ComponentController(typeof(OAuth2ClientCredentialDefinitionFactory), typeof(ICredentialDefinitionFactory))]
    public sealed class OAuth2ClientCredentialDefinition : CredentialDefinitionBase, ITokenBasedCredential
    {
        /// <summary>
        /// The assembly-qualified name of this type, given to the base when a new credential is
        /// created.
        /// </summary>
        internal const string TypeName = "SelleZo.Sequence.IdentityModel.OAuth.OAuth2ClientCredentialDefinition, SelleZo.Sequence.IdentityModel.OAuth, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

        static readonly HttpClient Client = new HttpClient();

        internal OAuth2ClientCredentialDefinition(CredentialDefinition credentialDefinition)
            : base(credentialDefinition)
        {
        }

        internal OAuth2ClientCredentialDefinition()
            : base(TypeName)
        {
        }

        protected override string DisplayName
        {
            get { return "OAuth 2.0 client credentials"; }
        }

        protected override CredentialDefinition ConvertToCredentialDefinition()
        {
            return Definition;
        }

        public string GetToken()
        {
            // Blocks on the async call. The awaits inside use ConfigureAwait(false), so their
            // continuations do not need the caller's synchronization context to finish.
            return GetTokenAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Asks the token endpoint for an access token for the scope and returns it.
        /// </summary>
        public async Task<string> GetTokenAsync()
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Example: "TokenEndpoint = e ;;scope=s" gives TokenEndpoint → e and Scope → s. Empty
            // pieces are dropped, keys and values are trimmed, keys match case-insensitively, and
            // a later repeat of a key wins.
            foreach (string pair in (Definition.CredentialString ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                // A piece with no '=', or one that starts with '=', is ignored.
                if (eq > 0)
                    settings[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
            }

            string endpoint, scope;
            if (!settings.TryGetValue("TokenEndpoint", out endpoint))
                throw new InvalidOperationException("The credential \"" + Name + "\" names no token endpoint.");
            // Without a Scope entry, a fixed default scope is used.
            if (!settings.TryGetValue("Scope", out scope))
                scope = "https://graph.microsoft.com/.default";

            // The user name goes as client_id, and the stored password, after
            // Cryptography.Decrypt, goes as client_secret.
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "client_credentials" },
                { "client_id", Definition.UserName },
                { "client_secret", Cryptography.Decrypt(Definition.Password) },
                { "scope", scope },
            });
            using (HttpResponseMessage response = await Client.PostAsync(endpoint, form).ConfigureAwait(false))
            {
                string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // A refused request throws with the endpoint's reply text in the message.
                if (!response.IsSuccessStatusCode)
                    throw new InvalidOperationException("The token endpoint refused the credential \"" + Name + "\": " + text);
                var json = (IDictionary<string, object>)new JavaScriptSerializer().DeserializeObject(text);
                // The reply must be a JSON object whose access_token value is a string.
                return (string)json["access_token"];
            }
        }
    }

    /// <summary>
    /// Lets the credential factory build this type: Create wraps a stored definition, and CreateNew
    /// uses the parameterless constructor.
    /// </summary>
    internal sealed class OAuth2ClientCredentialDefinitionFactory : CredentialDefinitionFactory
    {
        protected override Type DefinitionType
        {
            get { return typeof(OAuth2ClientCredentialDefinition); }
        }

        protected override ICredential Create(CredentialDefinition credentialDefinition)
        {
            return new OAuth2ClientCredentialDefinition(credentialDefinition);
        }

        protected override ICredential CreateNew()
        {
            return new OAuth2ClientCredentialDefinition();
        }
    }
}
