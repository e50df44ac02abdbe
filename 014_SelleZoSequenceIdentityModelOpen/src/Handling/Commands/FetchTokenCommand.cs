/*
 * Exchanges the authorization code from a successful sign-in response for the OP's token response.
 * A TokenRequest is filled with the code and redirect URI, and its alias-marked properties are
 * copied by reflection into form fields. Client credentials are then added either as form fields
 * or as a Basic header, depending on the methods the OP advertises, and the form is posted to the
 * token endpoint. The raw response text goes onto the authentication context and an unerred state
 * is returned. Any exception during the post becomes an erred state instead.
 */
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Reflection;
using System.Text;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling.Commands
{
    class FetchTokenCommand : IFetchTokenCommand
    {
        static object httpClientHeadersCollectionLockObject = new object();

        public SignInResponseStage.ErrorStateAndContext Execute(
            SignInResponseStage.AuthenticationContext authenticationContext)
        {
            // Built by the same helper that sign-in initiation uses, so the redirect URI sent here
            // matches the one sent with the authorization request, as OAuth 2.0 requires for the
            // code exchange.
            string redirectUri = SignInInitiationStage.CreateRedirectUrl(authenticationContext.HandlingContext);

            TokenRequest tokenEndpointRequest = new TokenRequest()
            {
                GrantType = "authorization_code",
                Code = authenticationContext.SuccessfulAuthenticationResponse.Code,
                RedirectUri = redirectUri,
            };

            NameValueCollection row = new NameValueCollection();

            // Each OutputAliasAttribute on a property emits one form field named by its alias, so
            // a property carrying two aliases sends its value under both names.
            foreach (var propertyInfo in typeof(TokenRequest).GetProperties(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (object attribute in (propertyInfo.GetCustomAttributes(typeof(OutputAliasAttribute), true)))
                {
                    var value = ((OutputAliasAttribute)attribute).Alias;
                    var input = (string)propertyInfo.GetValue(tokenEndpointRequest);

                    // init only parameters with non-null value (e.g. code_verifier should be absent in PKCE grants).
                    if(!string.IsNullOrWhiteSpace(input))
                        row[value] = input;
                }
            }

            string responseContent = string.Empty;
            try
            {
                using (WebClient client = new WebClient())
                {
                    // handling towards the token endpoint, we tell the Op what kind of auth methods we support and it tells us what preffered method it has for us (so that we can satisfy it).

                    ICollection<string> tokenEndpointAuthMethodsSupported = authenticationContext.HandlingContext.Configuration.Metadata.TokenEndpointAuthMethodsSupported;

                    // Credentials go in the body only when the metadata lists client_secret_post;
                    // a null list, or a list of other methods, falls through to Basic.
                    if (tokenEndpointAuthMethodsSupported != null && tokenEndpointAuthMethodsSupported.Contains("client_secret_post"))
                    {
                        row["client_id"] = authenticationContext.HandlingContext.Configuration.ClientId;
                        row["client_secret"] = authenticationContext.HandlingContext.Configuration.ClientSecret;
                    }

                    // the client id and secret go in the Authorization header (Basic Authn-scheme)
                    else
                    {
                        string clientId = authenticationContext.HandlingContext.Configuration.ClientId;
                        string clientSecret = authenticationContext.HandlingContext.Configuration.ClientSecret;
                        // For ClientId "app" and ClientSecret "s3" the header is "Basic " followed
                        // by the Base64 of the ASCII bytes of "app:s3".
                        client.Headers.Add("Authorization",
                                            "Basic " +
                                            Convert.ToBase64String(Encoding.ASCII.GetBytes(clientId + ":" + clientSecret)));
                    }

                    client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                    // UploadValues form-encodes the collection and throws a WebException when the
                    // endpoint answers with an error status, so a rejection by the OP also lands
                    // in the catch below.
                    byte[] byte_results = client.UploadValues(
                        authenticationContext.HandlingContext.Configuration.Metadata.TokenEndpoint,
                        "POST",
                        row
                    );

                    responseContent = Encoding.UTF8.GetString(byte_results);
                }
            }
            catch (Exception ex)
            {
                // TokenResponseContent is left untouched on this path.
                return SignInResponseStage.ErrorStateAndContext.MakeErredState(
                    authenticationContext,
                    new ErrorInfo()
                    {
                        ErrorMessage = "Error fetching token from OP. User failed authentication",
                        FriendlyErrorMessage = "Exception fetching token: " + ex.Message + " stack trace " + ex.StackTrace + " type: " + ex.GetType().Name,
                        State = eErrorState.Error
                    }
                );
            }

            authenticationContext.TokenResponseContent = responseContent;

            return SignInResponseStage.ErrorStateAndContext.MakeUnerredState(authenticationContext);
        }
    }
}
