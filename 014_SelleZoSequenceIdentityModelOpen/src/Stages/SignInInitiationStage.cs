using Microsoft.IdentityModel.Tokens;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages
{
    internal class SignInInitiationStage : IStage
    {
        protected HandlingContext handlingContext;

        public void HandleStage(HandlingContext context)
        {
            // The context is stored in a field, so one instance must not handle concurrent
            // requests.
            handlingContext = context ?? throw new System.ArgumentNullException(nameof(context));

            AuthenticationRequest authnRequest = BuildRequest();
            RedirectToIdp(authnRequest);

        }
        internal AuthenticationRequest BuildRequest()
        {
            var authnRequest = new AuthenticationRequest
            {
                ClientId = handlingContext.Configuration.ClientId,
                ResponseType = "code",
                Scope = "openid",
                RedirectUri = CreateRedirectUrl(handlingContext)
            };

            string returnUrl;
            if(!string.IsNullOrWhiteSpace(handlingContext.HttpContext.Request.QueryString[ReturnUrlParamName]))
            {
                returnUrl = handlingContext.HttpContext.Request.QueryString[ReturnUrlParamName];
            } else             
            {
                // A missing or whitespace-only ReturnUrl aborts sign-in entirely; there is no
                // default landing page.
                throw new Exception("No ReturnUrl in request string");
            }
            
            authnRequest.Nonce =
                OpenIdConnectHandlingEnvironment.Environment.ProtocolValidator.GenerateNonce();
            // The state carries only the encoded return address, so the response stage recovers
            // where to send the user from it.
            authnRequest.State =
                OpenIdConnectHandlingEnvironment.Environment.StateDataFormat(handlingContext.Configuration)
                    .DataEncoder.Encode(returnUrl);
            return authnRequest;
        }
        internal void RedirectToIdp(AuthenticationRequest authnRequest)
        {
            // The cookie must be written before either redirect path, because the GET path ends
            // the response and the form path sends the body; the nonce and state are compared
            // against it when the provider calls back.
            CreateSecureCrossCheck(authnRequest);
            // Only a method of "GET" in any letter case selects a redirect; an empty, missing or
            // other value falls through to the self-posting form.
            if (!string.IsNullOrWhiteSpace(handlingContext.Configuration.AuthorizationRequestHttpMethod)
                && String.Equals(handlingContext.Configuration.AuthorizationRequestHttpMethod.ToUpperInvariant(), "GET"))
            {
                var redirection = BuildHttpGetAndRedirect(authnRequest);
                // endResponse true aborts the thread via ThreadAbortException, so nothing after
                // this line runs and the cookie written earlier is already in the response
                // headers.
                handlingContext.HttpContext.Response.Redirect(redirection, true); // endResponse = true
            }
            else
            {
                // Turn the authentication request into a form post that will be automatically
                // sent to the browser, which will then redirect to the Idp, as specified by the endpoint URL.
                var selfPostingForm = ConvertAuthenticationRequestToSelfPostingForm(authnRequest);
                selfPostingForm.SendFormToBrowser();
            }            
        }

        /// <summary>
        /// The redirect address points at the stage that handles SignInResponseStage, so the
        /// provider returns the code to that stage.
        /// </summary>
        public static string CreateRedirectUrl( HandlingContext handlingContext)
        {
            var stageFragment =
                        OpenIdConnectHandlingEnvironment.Environment.StageFactory.GetUrlPartThatIdentifiesStage(
                            typeof(SignInResponseStage));

            // With a module path of "/oidc" and a stage fragment of "signin", this gives
            // "~/oidc/signin", which is then made absolute.
            var relativeUrl = "~" + handlingContext.Configuration.ModulePath + "/" + stageFragment;

            var redirectUrl = ModuleServiceProvider.ServiceProvider.GetService<IUrlResolver>()
                .ResolveUrl(handlingContext.HttpContext.Request, relativeUrl);

            return string.Format(CultureInfo.InvariantCulture, "{0}", redirectUrl);

        }
        
        private void CreateSecureCrossCheck(AuthenticationRequest authnRequest)
        {
            // Save the nonce and state in a cookie so they can be
            // checked on the redirection back from the identity provider
            if (authnRequest == null)
            {
                throw new ArgumentNullException(nameof(authnRequest));
            }
            // Both checks guard the cookie; a request without nonce or state could not be verified
            // on return.
            if (authnRequest.Nonce == null)
            {
                throw new ArgumentNullException(nameof(authnRequest.Nonce));
            }
            if (authnRequest.State == null)
            {
                throw new ArgumentNullException(nameof(authnRequest.State));
            }


            var cookieData = new CookieData
            {
                Nonce = authnRequest.Nonce,
                State = authnRequest.State
            };
            OpenIdConnectHandlingEnvironment.Environment.CookieHandler.WriteCookie(handlingContext, cookieData);
        }

        private SelfPostingForm ConvertAuthenticationRequestToSelfPostingForm(AuthenticationRequest authnRequest)
        {
            // Create the html form that will be sent to the idp.
            var form = new SelfPostingForm(handlingContext.HttpContext.Response, handlingContext.Configuration.Metadata.AuthorizationEndpoint);
            // Iterate the authentication requests properties, finding the OutputAliasAttribute on each
            // Use the Alias of each OutputAliasAttribute as the name of the input in the form, with the
            // current value of the property that has the attribute as the value)
            foreach (var member in typeof(AuthenticationRequest).GetProperties())
            {
                foreach (var attr in member.GetCustomAttributes(typeof(OutputAliasAttribute), true))
                {
                    var alias = ((OutputAliasAttribute)attr).Alias;
                    // The cast assumes every aliased property is a string; a non-string aliased
                    // property throws InvalidCastException here.
                    var value = (string)member.GetValue(authnRequest);
                    // Add on the form parameters may reject a duplicate alias, whereas the query
                    // indexer in the GET path overwrites it.
                    form.FormParameters.Add(alias, value);
                }
            }
            return form;
        }
        private string BuildHttpGetAndRedirect(AuthenticationRequest authnRequest)
        {
            var query = HttpUtility.ParseQueryString(string.Empty);
            // Iterate the authentication requests properties, finding the OutputAliasAttribute on each
            // Use the Alias of each OutputAliasAttribute as the name of the query parameter, with the
            // current value of the property that has the attribute as the value)
            foreach (var member in typeof(AuthenticationRequest).GetProperties())
            {
                foreach (var attr in member.GetCustomAttributes(typeof(OutputAliasAttribute), true))
                {
                    var alias = ((OutputAliasAttribute)attr).Alias;
                    var value = (string)member.GetValue(authnRequest);
                    // Null values are kept out of the query string by HttpUtility's collection, so
                    // unset optional fields are not sent.
                    query[alias] = value; 
                }
            }
            // The endpoint is assumed to carry no query of its own, since "?" is appended
            // directly.
            return handlingContext.Configuration.Metadata.AuthorizationEndpoint + "?" + query.ToString();
        }

        static readonly string ReturnUrlParamName = "ReturnUrl";
    }
}
