/*
 * Handles the browser's return from the OpenID Connect provider in the authorization code flow. It
 * parses the callback query, exchanges the code for tokens, validates the id_token and
 * access_token, and checks the nonce and state against a cookie. HandleStage chains the steps with
 * Process calls over one AuthenticationContext; each step reads what earlier steps stored and
 * returns an ErrorStateAndContext. The steps that succeed before the last one report None, and
 * only the final nonce/state check reports Success, which is the only state HandleStage accepts.
 * On failure HandleStage logs with a correlation id and redirects to an access-denied page;
 * otherwise it sets the principal, signs in the session and redirects to the decoded state URL
 * when that URL is local.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Claims;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow;
using System.Web;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using SelleZo.Sequence.IdentityModel.Tokens.SigningKeys;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure;
using System.IdentityModel.Services;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling.Commands;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages
{
    internal class SignInResponseStage : IStage
    {
        /// <summary>
        /// Pairs the shared AuthenticationContext with an ErrorInfo. The three factories differ
        /// only in the state they stamp: None means "continue", Success is reserved for the end of
        /// the chain, and Error carries the failure details.
        /// </summary>
        public class ErrorStateAndContext : SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure.ErrorStateAndContext<AuthenticationContext>
        {
            /// <summary>
            /// Used by every step that finishes without problems but is not the last. HandleStage
            /// rejects None as a final result, so a chain that stopped early on this state would
            /// still be treated as a failure.
            /// </summary>
            static public ErrorStateAndContext MakeUnerredState(AuthenticationContext context)
            {
                var errorInfo = new ErrorInfo { State = eErrorState.None, ErrorMessage = "" };
                return new ErrorStateAndContext { context = context, State = errorInfo };
            }

            /// <summary>
            /// Only ValidateNonceAndStateAgainstCookie calls this in this class, which makes that
            /// step the one place where the chain's final result can become Success.
            /// </summary>
            static public ErrorStateAndContext MakeSuccessState(AuthenticationContext context)
            {
                var errorInfo = new ErrorInfo { State = eErrorState.Success, ErrorMessage = ""};
                return new ErrorStateAndContext { context = context, State = errorInfo };
            }

            /// <summary>
            /// Mutates the caller's ErrorInfo by forcing its State to Error, so callers need not
            /// set it themselves; the same instance is then stored on the returned object.
            /// </summary>
            static public ErrorStateAndContext MakeErredState(AuthenticationContext context, ErrorInfo errorInfo)
            {
                errorInfo.State = eErrorState.Error;
                return new ErrorStateAndContext { context = context, State = errorInfo };
            }
        }

        AuthenticationContext context = new AuthenticationContext();

        /// <summary>
        /// Shared state filled in step by step as the chain runs. Later steps depend on properties
        /// earlier ones set, so the order of the Process calls in HandleStage must be kept.
        /// </summary>
        internal class AuthenticationContext
        {
            /// <summary>
            /// Holds either a SuccessfulAuthenticationResponse or an ErrorAuthenticationResponse
            /// after ParseAuthenticationResponse; HandleAuthenticationErrorResponse tells them
            /// apart by type.
            /// </summary>
            public AuthenticationResponse AuthenticationResponse { get; set; }
            public SuccessfulAuthenticationResponse SuccessfulAuthenticationResponse { get; set; }

            public HandlingContext HandlingContext { get; set; }

            /// <summary>
            /// Raw token endpoint body that ParseTokenResponse turns into an OpenIdConnectMessage;
            /// it is also copied into error messages and traces.
            /// </summary>
            public string TokenResponseContent { get; set; }
            /// <summary>
            /// Either a SuccessfulTokenResponse or an ErrorTokenResponse; when parsing succeeds it
            /// is also stored in SuccessfulTokenResponse.
            /// </summary>
            public TokenResponse TokenResponse { get; set; }
            public SuccessfulTokenResponse SuccessfulTokenResponse { get; set; }

            /// <summary>
            /// Set by ValidateAccessToken from the validated access token, then placed on the HTTP
            /// context and thread by HandleStage.
            /// </summary>
            public ClaimsPrincipal Principal { get; set; }

            public JwtSecurityToken IdToken { get; set; }
            /// <summary>
            /// Claims of the validated id_token; the at_hash claim and the nonce claim are read
            /// from here by later steps.
            /// </summary>
            public IEnumerable<Claim> IdTokenClaims { get; set; }

            public JwtSecurityToken AccessToken { get; set; }

            /// <summary>
            /// The decoded state value from the cookie, set only at the very end of the chain and
            /// used by HandleStage as the post-sign-in redirect target.
            /// </summary>
            public string State { get; internal set; }

            /// <summary>
            /// Built in ValidateIdToken and reused unchanged by ValidateAccessToken, so the access
            /// token is checked against the same issuer, audience and key resolver.
            /// </summary>
            public TokenValidationParameters ValidationParameters { get; internal set; }
        }

        #region IStage members

        /// <summary>
        /// Entry point for the sign-in response. A null handlingContext throws before any work is
        /// done. The request is captured up front so it can later be used to judge whether the
        /// state URL is local.
        /// </summary>
        public void HandleStage(SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling.HandlingContext handlingContext)
        {
            var context = new AuthenticationContext();
            context.HandlingContext = handlingContext ?? throw new ArgumentNullException("handlingContext");

            var request = handlingContext.HttpContext.Request;

            // Step order matters: the response must be parsed before its error form is rejected,
            // the token fetched before it is parsed, and the id_token validated before the access
            // token, because ValidateAccessToken reuses the validation parameters and claims that
            // ValidateIdToken stores.
            var errorStateAndContext = ErrorStateAndContext.MakeUnerredState(context)


                .Process<AuthenticationContext>(ParseAuthenticationResponse)
                .Process<AuthenticationContext>(HandleAuthenticationErrorResponse)
                .Process<AuthenticationContext>(ValidateSuccessfulAuthenticationResponse)

            .Process<AuthenticationContext>(FetchToken)
            .Process<AuthenticationContext>(ParseTokenResponse)
                .Process<AuthenticationContext>(HandleTokenErrorResponse)
             .Process<AuthenticationContext>(ValidateIdToken)

            .Process<AuthenticationContext>(ValidateAccessToken)
             .Process<AuthenticationContext>(ValidateNonceAndStateAgainstCookie);

            // ensure we have a result for the validations above
            if (errorStateAndContext == null)
            {
                // A null result means a step returned nothing, which is treated as a programming
                // error rather than an authentication failure.
                throw new Exception("Error while handling sign in response. Null ErrorStateAndContext");
            }

            if (errorStateAndContext.State == null)
            {
                throw new Exception("Error while handling sign in response. Null ErrorStateAndContext.State");
            }

            // Anything other than Success is treated as a failure here, including None, which the
            // intermediate steps return.
            if (errorStateAndContext.State.State != SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure.eErrorState.Success)
            {
                // Logs the collected error with a correlation id and sends the browser to the
                // access-denied page with that id.
                LogAndRedirect(handlingContext, errorStateAndContext.State);
            }

            // at this point, we know that we have successfully received an id_token that has been validated.
            // we have also successully received the access_token and validated it.

            SetPrincipalOnThreadAndContext(handlingContext.HttpContext, context.Principal);

            // Runs after the principal has been set on the HTTP context, so the session module
            // sees the authenticated user.
            SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling.OpenIdConnectHandlingEnvironment.Environment.SessionHandler.
                SignInSessionAuthenticationModule(handlingContext, null);

            PersistIdToken(context);

            // Only a local URL is passed through; a null state or any other target is replaced by
            // the application root, so the decoded state cannot send the user to another host.
            Apply(handlingContext.HttpContext.Response,
                IsLocalUrl(request, context.State) ? context.State : "~/");
        }

        private void PersistIdToken(AuthenticationContext authenticationContext)
        {
        }

        #endregion

        #region stage handling

        /// <summary>
        /// Builds an OpenIdConnectMessage from the callback query string and classifies it. It
        /// tries the success form first and swallows any exception from that attempt, then tries
        /// the error form. A response that parses as an error is still returned as unerred, so
        /// HandleAuthenticationErrorResponse, the next step, can report the provider's own error
        /// details. Only a response that fits neither form ends here as an error.
        /// </summary>
        private ErrorStateAndContext ParseAuthenticationResponse(AuthenticationContext authenticationContext)
        {
            var httpRequestBase = authenticationContext.HandlingContext.HttpContext.Request;

            OpenIdConnectMessage openIdConnectMessage = null;

            try
            {
                // The query string is the source here because the provider returns the
                // authorization response as URL parameters on the redirect.
                openIdConnectMessage = new OpenIdConnectMessage(httpRequestBase.QueryString);

            }
            catch (Exception e)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Improper authentication response from OP. User failed authentication",
                        FriendlyErrorMessage = "exception parsing authentication response: " + e.Message + " + stack trace " + e.StackTrace,
                        State = eErrorState.Error
                    });
            }

            if (openIdConnectMessage == null)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Improper authentication response from OP. User failed authentication",
                        FriendlyErrorMessage = "Parsing authentication response failed: The Microsoft.IdentityModel.Protocols.OpenIdConnect.OpenIdConnectMessage obtained from parsing the request is null",
                        State = eErrorState.Error
                    });
            }

            // Stays null unless Parse completes without throwing, so a partial parse never counts
            // as success.
            SuccessfulAuthenticationResponse successfulAuthenticationResponse = null;

            try
            {
                var sar = new SuccessfulAuthenticationResponse();
                sar.Parse(openIdConnectMessage);
                successfulAuthenticationResponse = sar;
            }
            catch
            { }

            if (successfulAuthenticationResponse != null)
            {
                authenticationContext.AuthenticationResponse = successfulAuthenticationResponse;
                return ErrorStateAndContext.MakeUnerredState(authenticationContext);
            }

            // we know it is not a successful authentication response. is it an error authentication response
            // if not error response then we cannot figure out what the response is

            try
            {
                // Reached only when the success form failed; if this parse also throws, the
                // response is of neither known kind.
                var nsar = new ErrorAuthenticationResponse();
                nsar.Parse(openIdConnectMessage);
                authenticationContext.AuthenticationResponse = nsar;
                return ErrorStateAndContext.MakeUnerredState(authenticationContext);
            }
            catch (Exception e)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Improper authentication response from OP. User failed authentication",
                        FriendlyErrorMessage = "exception parsing authentication response. Unable to parse the authentication response as a successful authentication response or an error authentication response. Error from parsing as response as an ErrorAuthenticationResponse is: " + e.Message + " + stack trace " + e.StackTrace,
                        State = eErrorState.Error
                    });
            }
        }

        /// <summary>
        /// Turns a provider error response, stored as a normal response by the parse step, into an
        /// erred state. The message includes the provider's error code, description, URI and state.
        /// </summary>
        private ErrorStateAndContext HandleAuthenticationErrorResponse(AuthenticationContext authenticationContext)
        {
            var ear = authenticationContext.AuthenticationResponse as ErrorAuthenticationResponse;

            if (ear != null)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Authentication response from OP was that user failed authentication",
                        FriendlyErrorMessage = "User failed authentication. Error info from the OP: " + ear.Error + " Description: " + ear.ErrorDescription + ". Error Uri: " + ear.ErrorUri + " State " + ear.State,
                        State = eErrorState.Error
                    });
            }

            return ErrorStateAndContext.MakeUnerredState(authenticationContext);
        }


        /// <summary>
        /// The direct cast relies on HandleAuthenticationErrorResponse having already turned an
        /// ErrorAuthenticationResponse into an erred state; if an error response reached this cast,
        /// it would throw InvalidCastException.
        /// </summary>
        private ErrorStateAndContext ValidateSuccessfulAuthenticationResponse(AuthenticationContext authenticationContext)
        {
            authenticationContext.SuccessfulAuthenticationResponse = (SuccessfulAuthenticationResponse)authenticationContext.AuthenticationResponse;
            return ErrorStateAndContext.MakeUnerredState(authenticationContext);
        }

        /// <summary>
        /// Delegates the code-for-token exchange to an IFetchTokenCommand from the module's service
        /// provider and returns its result unchanged. The next step parses TokenResponseContent, so
        /// this step must leave it set.
        /// </summary>
        private ErrorStateAndContext FetchToken(AuthenticationContext authenticationContext)
        {
            IFetchTokenCommand fetchTokenCommand = ModuleServiceProvider.ServiceProvider.GetService<IFetchTokenCommand>();

            return fetchTokenCommand.Execute(authenticationContext);
        }

        /// <summary>
        /// Mirrors ParseAuthenticationResponse for the token endpoint body. It builds an
        /// OpenIdConnectMessage from the response content, tries SuccessfulTokenResponse first with
        /// any exception swallowed, and falls back to ErrorTokenResponse. An error token response
        /// is returned unerred so HandleTokenErrorResponse can report it.
        /// </summary>
        private ErrorStateAndContext ParseTokenResponse(AuthenticationContext authenticationContext)
        {
            OpenIdConnectMessage openIdConnectMessage = null;

            try
            {
                // This constructor takes the token response body as text, unlike the query string
                // used for the authorization response.
                openIdConnectMessage = new OpenIdConnectMessage(authenticationContext.TokenResponseContent);

            }
            catch (Exception e)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Error fetching token from OP. User failed authentication",
                        State = eErrorState.Error,
                        FriendlyErrorMessage = "exception instantiating the Microsoft.IdentityModel.Protocols.OpenIdConnect.OpenIdConnectMessage instance from the response content: " + e.Message + " + stack trace " + e.StackTrace + " + type " + e.GetType().Name + ". token response content = " + authenticationContext.TokenResponseContent
                    });
            }

            if (openIdConnectMessage == null)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Improper token response from OP. User failed authentication",
                        State = eErrorState.Error,
                        FriendlyErrorMessage = "Parsing token response failed: The Microsoft.IdentityModel.Protocols.OpenIdConnect.OpenIdConnectMessage obtained from parsing the request is null. Token response content = " + authenticationContext.TokenResponseContent
                    });
            }

            SuccessfulTokenResponse successfulTokenResponse = null;

            try
            {
                var sar = new SuccessfulTokenResponse();
                sar.Parse(openIdConnectMessage);
                successfulTokenResponse = sar;
            }
            catch
            { }

            if (successfulTokenResponse != null)
            {
                // Both properties get the same instance: TokenResponse lets
                // HandleTokenErrorResponse test the type, and SuccessfulTokenResponse is what
                // ValidateIdToken and ValidateAccessToken read.
                authenticationContext.TokenResponse = authenticationContext.SuccessfulTokenResponse = successfulTokenResponse;
                return ErrorStateAndContext.MakeUnerredState(authenticationContext);
            }

            // we know it is not a successful authentication response. is it an error authentication response
            // if not error response then we cannot figure out what the response is
            SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure.IServiceProviderExtensions.GetService<WorkflowRuntimeTrace>(ModuleServiceProvider.ServiceProvider)
                .TraceInformation("Token response content = " + authenticationContext.TokenResponseContent);

            // The raw content is traced before this attempt, so it is recorded even when neither
            // form fits.
            try
            {
                var nsar = new ErrorTokenResponse();
                nsar.Parse(openIdConnectMessage);
                authenticationContext.TokenResponse = nsar;
                return ErrorStateAndContext.MakeUnerredState(authenticationContext);
            }
            catch (Exception e)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Improper authentication response from OP. User failed authentication",
                        State = eErrorState.Error,
                        FriendlyErrorMessage = "exception parsing authentication response. Unable to parse the authentication response as a successful authentication response or an error authentication response. Error from parsing as response as an ErrorAuthenticationResponse is: " + e.Message + " + stack trace " + e.StackTrace
                    });
            }
        }

        /// <summary>
        /// Converts a provider error token response into an erred state carrying the provider's
        /// error, description and URI; any other response passes through.
        /// </summary>
        private ErrorStateAndContext HandleTokenErrorResponse(AuthenticationContext authenticationContext)
        {
            var ear = authenticationContext.TokenResponse as ErrorTokenResponse;

            if (ear != null)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Token response from OP was that OP did not issue token. User has failed authentication",
                        FriendlyErrorMessage = "Error info from the OP on receiving the token: " + ear.Error + " Description: " + ear.ErrorDescription + ". Error Uri: " + ear.ErrorUri,
                        State = eErrorState.Error
                    });
            }

            return ErrorStateAndContext.MakeUnerredState(authenticationContext);
        }


        /// <summary>
        /// Validates the id_token and applies checks beyond the library validator. Issuer and
        /// audience are checked against configuration, and signing keys come from a resolver chosen
        /// by configuration. The header algorithm must be one the metadata lists as supported. A
        /// token with more than one audience needs extra checks on azp and on the configured list
        /// of other audiences.
        /// </summary>
        private ErrorStateAndContext ValidateIdToken(AuthenticationContext authenticationContext)
        {
            // Throws instead of returning an erred state, because reaching this step without a
            // successful token response means the chain ran out of order.
            if (authenticationContext.SuccessfulTokenResponse == null)
                throw new Exception("no SuccessfulTokenResponse in context");

            SecurityToken validatedToken;

            var configuration = authenticationContext.HandlingContext.Configuration;

            // see what signing key to use
            SelleZo.Sequence.IdentityModel.Tokens.SigningKeysResolver sigKeyResolver = ModuleServiceProvider.ServiceProvider.GetService<ISigningKeyResolverCollection>().
                GetResolver(configuration.SigningKeyRetrieverConfiguration);

            // Stored on the context so ValidateAccessToken validates the access token with exactly
            // the same parameters.
            var validationParameters = authenticationContext.ValidationParameters =
            new TokenValidationParameters
            {
                ValidateIssuer = true,
                ValidIssuer = configuration.Metadata.Issuer,

                ValidateIssuerSigningKey = configuration.ValidateIssuerSigningKey,

                ValidateAudience = true,
                ValidAudience = configuration.ValidAudience,

                IssuerSigningKeyResolver = sigKeyResolver.IssuerSigningKeyResolver
            };
            ClaimsPrincipal validateIdToken;
            try
            {
                validateIdToken =
                    OpenIdConnectHandlingEnvironment.Environment.SecurityTokenValidator.ValidateToken(authenticationContext.SuccessfulTokenResponse.IdToken,
                       validationParameters, out validatedToken);

                // Claims and the validated token are saved for the access-token, alg and nonce
                // checks that follow.
                authenticationContext.IdTokenClaims = validateIdToken.Claims;
                authenticationContext.IdToken = (JwtSecurityToken)validatedToken;
            }
            catch (Exception e)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Invalid token obtained from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "id_token is invalid. Exception on validating: " + e.Message + " StackTrace " + e.StackTrace + " exception type: " + e.GetType().Name,
                        State = eErrorState.Error
                    });
            }

            // The alg in the token header must appear in the provider's
            // IdTokenSigningAlgValuesSupported metadata, or the token is rejected even though its
            // signature validated.
            if (!(authenticationContext.HandlingContext.Configuration.Metadata.IdTokenSigningAlgValuesSupported.Contains(authenticationContext.IdToken.Header.Alg)))
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Invalid token obtained from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "id_token is signed with different algorithm than what was agreed. Algorithm on token header doesn't match algorithm agreed between client and OP during registration. Alg on token header: " +
                            authenticationContext.IdToken.Header.Alg + ", Alg agreed between client and OP: " + authenticationContext.HandlingContext.Configuration.IdTokenSigningAlgValues,
                        State = eErrorState.Error
                    });
            }

            // A single audience is already covered by ValidAudience above; these extra rules apply
            // only when the token lists two or more.
            if (authenticationContext.IdToken.Audiences.Count() > 1)
            {
                // An empty or whitespace OtherValidAudiences setting means no multi-audience token
                // is accepted at all.
                if (string.IsNullOrWhiteSpace(authenticationContext.HandlingContext.Configuration.OtherValidAudiences))
                    return ErrorStateAndContext.MakeErredState(authenticationContext,
                        new ErrorInfo
                        {
                            ErrorMessage = "Invalid token obtained from the OP (login provider). User has failed authentication",
                            FriendlyErrorMessage = "id_token is invalid. Has multiple audiences but client not configured to accept any of them",
                            State = eErrorState.Error
                        });

                // A multi-audience token must name its authorized party in azp, and it must equal
                // the configured ClientId exactly (ordinal, case-sensitive).
                if (authenticationContext.IdToken.Payload.Azp == null)
                    return ErrorStateAndContext.MakeErredState(authenticationContext,
                        new ErrorInfo
                        {
                            ErrorMessage = "Invalid token obtained from the OP (login provider). User has failed authentication",
                            FriendlyErrorMessage = "id_token is invalid. Has multiple audiences but no azp claim",
                            State = eErrorState.Error
                        });

                if (!string.Equals(authenticationContext.IdToken.Payload.Azp, authenticationContext.HandlingContext.Configuration.ClientId, StringComparison.Ordinal))
                    return ErrorStateAndContext.MakeErredState(authenticationContext,
                        new ErrorInfo
                        {
                            ErrorMessage = "Invalid token obtained from the OP (login provider). User has failed authentication",
                            FriendlyErrorMessage = "id_token is invalid. Has multiple audiences but azp does not match the client id on the config. Azp " +
                            authenticationContext.IdToken.Payload.Azp + ", Client Id " + authenticationContext.HandlingContext.Configuration.ClientId +
                            ", Audiences " + string.Join(",", authenticationContext.IdToken.Audiences),
                            State = eErrorState.Error
                        });

                // The setting "ANY", compared case-insensitively, accepts every extra audience
                // once azp matches; any other value is read as a comma-separated list.
                if (authenticationContext.HandlingContext.Configuration.OtherValidAudiences.ToUpperInvariant() != "ANY")
                {
                    // Split does not trim, so a setting like "a, b" yields " b", which will not
                    // match an audience "b".
                    string[] acceptedAudiences = authenticationContext.HandlingContext.Configuration.OtherValidAudiences.Split(',');

                    // Every token audience must appear in the list. For example, audiences
                    // {client1, api} pass with "client1,api" but fail with "api" alone, because
                    // client1 is missing.
                    if (!authenticationContext.IdToken.Audiences.All(tokenAud =>
                            acceptedAudiences.FirstOrDefault(acceptedAud => tokenAud == acceptedAud) != null))
                        return ErrorStateAndContext.MakeErredState(authenticationContext,
                            new ErrorInfo
                            {
                                ErrorMessage = "Invalid token obtained from the OP (login provider). User has failed authentication",
                                FriendlyErrorMessage = "id_token is invalid. Has multiple audiences and not all of them are accepted by client. token audiences: " +
                                string.Join(",", authenticationContext.IdToken.Audiences) + ", Accepted audiences: " + string.Join(",", authenticationContext.HandlingContext.Configuration.OtherValidAudiences),
                                State = eErrorState.Error
                            });
                }
            }
            return ErrorStateAndContext.MakeUnerredState(authenticationContext);
        }

        /// <summary>
        /// Validates the access_token through IJwtAccessTokenHandler using the validation
        /// parameters and id_token alg from ValidateIdToken. The id_token's at_hash claim is passed
        /// along, or an empty string when the claim is absent. On success the resulting principal
        /// becomes the user's principal.
        /// </summary>
        private ErrorStateAndContext ValidateAccessToken(AuthenticationContext authenticationContext)
        {
            string atHashString = "";

            // IdTokenClaims must already be set by ValidateIdToken; this line dereferences it
            // without a null check.
            Claim atHashClaim = authenticationContext.IdTokenClaims.FirstOrDefault(claim => claim.Type == "at_hash");

            if (atHashClaim != null)
            {
                atHashString = atHashClaim.Value;
            }

            try
            {
                SecurityToken accessToken;
                var jwtAccessTokenHandler = ModuleServiceProvider.ServiceProvider.GetService<IJwtAccessTokenHandler>();

                authenticationContext.Principal = jwtAccessTokenHandler.ValidateAccessToken(authenticationContext.SuccessfulTokenResponse.AccessToken,
                   authenticationContext.ValidationParameters,
                   eOpenIdAccessTokenValidation.AuthorizationCodeFlow,
                   atHashString,
                   authenticationContext.IdToken.Header.Alg, out accessToken);

                // The validated token is cast to JwtSecurityToken, so a different SecurityToken
                // type would throw here and be reported as an invalid access_token.
                authenticationContext.AccessToken = (JwtSecurityToken)accessToken;
            }
            catch (Exception e)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        FriendlyErrorMessage = "Invalid token obtained from the OP (login provider). User has failed authentication",
                        ErrorMessage = "access_token is invalid. Exception on validating: " + e.Message + " StackTrace " + e.StackTrace + " exception type: " + e.GetType().Name,
                        State = eErrorState.Error
                    });
            }

            return ErrorStateAndContext.MakeUnerredState(authenticationContext);
        }


        /// <summary>
        /// Binds the response to the sign-in attempt that started it by checking that the id_token
        /// nonce and the authorization response state match the values in the nonce cookie. The
        /// nonce claim must exist and have a non-blank value before the cookie is read. When both
        /// values match, the cookie's state is decoded into the return URL and Success is returned,
        /// ending the chain.
        /// </summary>
        private ErrorStateAndContext ValidateNonceAndStateAgainstCookie(AuthenticationContext authenticationContext)
        {
            if (authenticationContext.IdTokenClaims == null)
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Invalid id token obtained from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "no claims found in the id token in context",
                        State = eErrorState.Error
                    });

            Claim nonceTokenClaim = authenticationContext.IdTokenClaims.FirstOrDefault(claim => claim.Type == "nonce");

            if (nonceTokenClaim == null)
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Invalid id token obtained from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "no nonce claim found the id token in context",
                        State = eErrorState.Error
                    });

            string nonceToken = nonceTokenClaim.Value;

            if (string.IsNullOrWhiteSpace(nonceToken))
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Invalid id token obtained from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "nonce claim in the id token has no value",
                        State = eErrorState.Error
                    });

            CookieData cookieData;

            // read the cookie
            var errorStateAndContext = ModuleServiceProvider.ServiceProvider.GetService<INonceCookieHandler>()
                .ReadCookie(authenticationContext, nonceToken, out cookieData);

            // ReadCookie reports its own failures; anything other than Success is passed back as
            // is, and cookieData is not used.
            if (errorStateAndContext.State.State != eErrorState.Success)
                return errorStateAndContext; // if fails, we return, as proper handling is already done in ReadCookie

            // check if nonce in cookie and id token is the same
            if (cookieData.Nonce != nonceToken)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                new ErrorInfo
                {
                    ErrorMessage = "Invalid sign in response from the OP (login provider). User has failed authentication",
                    FriendlyErrorMessage = "mismatch between nonce in cookie and nonce in the id token. value in cookie = " +
                        cookieData.Nonce + "  value in id token = " + nonceToken,
                    State = eErrorState.Error
                });
            }

            // check if state in cookie and in authentication response is the same
            if (cookieData.State != authenticationContext.SuccessfulAuthenticationResponse.State)
            {
                return ErrorStateAndContext.MakeErredState(authenticationContext,
                    new ErrorInfo
                    {
                        ErrorMessage = "Invalid sign in response from the OP (login provider). User has failed authentication",
                        FriendlyErrorMessage = "mismatch between state in cookie and the state in the authenticaiton response. value in cookie = " +
                        cookieData.State + "  value in authentication response = " + authenticationContext.SuccessfulAuthenticationResponse.State,
                        State = eErrorState.Error
                    });
            }

            // set state in context after decoding
            var encoder = OpenIdConnectHandlingEnvironment.Environment.StateDataFormat(authenticationContext.HandlingContext.Configuration).DataEncoder;

            // The state is decoded only after both checks pass; the result is the return URL that
            // HandleStage later checks with IsLocalUrl.
            authenticationContext.State = encoder.Decode(cookieData.State);
            return ErrorStateAndContext.MakeSuccessState(authenticationContext);
        }

        #endregion

        /// <summary>
        /// Logs a failure and redirects to AccessDenied.aspx with a correlation id. The same id
        /// appears in the trace entry and in the errorId query parameter, so a reported page can be
        /// matched to the log. It throws if errorInfo is null or if both of its messages are blank.
        /// </summary>
        public void LogAndRedirect(HandlingContext handlingContext, ErrorInfo errorInfo)
        {
            // The correlation id is a Guid resolved from the module service provider and formatted
            // as text.
            string errorCorrelationId = ModuleServiceProvider.ServiceProvider.GetService<Guid>().ToString();

            if (errorInfo == null)
                throw new ArgumentNullException("errorInfo Unable to log an error during handling of signinresponse because errorInfo had no ErrorMessage");

            // Either message alone is enough to log; the friendly message is written before the
            // technical one.
            if ((!string.IsNullOrWhiteSpace(errorInfo.ErrorMessage)) || (!string.IsNullOrWhiteSpace(errorInfo.FriendlyErrorMessage)))
                SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure.IServiceProviderExtensions.GetService<WorkflowRuntimeTrace>(ModuleServiceProvider.ServiceProvider).
                        TraceErrorEvent(errorCorrelationId + " " + errorInfo.FriendlyErrorMessage + " " + errorInfo.ErrorMessage);
            else
                throw new Exception("Unable to log an error during handling of signinresponse because errorInfo had no ErrorMessage");

            handlingContext.HttpContext.Response.Redirect("~/AccessDenied.aspx?errorId=" + errorCorrelationId, true);
        }

        #region private helpers

        /// <summary>
        /// Decides whether a redirect target stays on this site. Null, empty and control-character
        /// input is rejected. An absolute URL is accepted only for http or https with the same
        /// authority as the current request. A relative URL is rejected if, after a leading "~" is
        /// dropped, it begins with "//", "/\" or "\", which browsers can treat as another host.
        /// </summary>
        private static bool IsLocalUrl(HttpRequestBase request, string url)
        {
            if (string.IsNullOrEmpty(url) || url.Any(char.IsControl))
                return false;

            Uri absoluteUri;
            if (Uri.TryCreate(url, UriKind.Absolute, out absoluteUri))
            {
                return (absoluteUri.Scheme == Uri.UriSchemeHttp || absoluteUri.Scheme == Uri.UriSchemeHttps) &&
                    request != null && request.Url != null &&
                    string.Equals(absoluteUri.Authority, request.Url.Authority, StringComparison.OrdinalIgnoreCase);
            }

            // "~/orders" becomes "/orders" and is accepted; "~//host/x" becomes "//host/x" and is
            // rejected.
            string path = url.StartsWith("~/", StringComparison.Ordinal) ? url.Substring(1) : url;
            return !path.StartsWith("//", StringComparison.Ordinal) &&
                !path.StartsWith("/\\", StringComparison.Ordinal) &&
                !path.StartsWith("\\", StringComparison.Ordinal);
        }

        private void ResponseUnathorizedError(HttpContextBase httpContext)
        {
            httpContext.Response.StatusCode = 401;

            httpContext.Response.End();

        }

        /// <summary>
        /// A null principal leaves both the HTTP context user and the thread principal unchanged.
        /// </summary>
        private void SetPrincipalOnThreadAndContext(HttpContextBase context, ClaimsPrincipal principal)
        {
            if (principal != null)
            {
                // Sets both places, since code may read the user from either the request context
                // or Thread.CurrentPrincipal.
                context.User = principal;
                System.Threading.Thread.CurrentPrincipal = principal;
            }
        }

        /// <summary>
        /// Sends the final post-sign-in redirect. Both arguments are required; HandleStage always
        /// passes a non-null URL because it falls back to "~/".
        /// </summary>
        private void Apply(HttpResponseBase response, string originalUrlString)
        {
            if (originalUrlString == null)
            {
                throw new ArgumentNullException("originalUrlString");
            }
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            // HTTP redirect requires preventing caching
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Redirect(originalUrlString);
        }

        #endregion private helpers
    }
}
