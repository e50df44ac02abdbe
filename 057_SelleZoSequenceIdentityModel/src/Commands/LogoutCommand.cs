/*
 * Runs SAML single logout for the service provider, in one of two directions. With no SAML message
 * on the request, it builds, optionally signs and sends a logout request to the current partner
 * identity provider, then reports a 303 redirect or a 200 with TerminateLocalSession set. With a
 * message, it verifies the signature when required and rejects inbound logout requests. It then
 * checks that the relay state points back to this host unless a ReturnUrl is configured, and turns
 * a successful logout response into a 303 redirect. Failures at any step surface as exceptions,
 * not as error results.
 */
using ComponentSpace.SAML2;
using ComponentSpace.SAML2.Assertions;
using ComponentSpace.SAML2.Exceptions;
using ComponentSpace.SAML2.Protocols;
using SelleZo.Sequence.IdentityModel.Bindings;
using SelleZo.Sequence.IdentityModel.Extensions;
using SelleZo.Sequence.IdentityModel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Xml;
using SelleZo.Sequence.IdentityModel.Diagnostics;

namespace SelleZo.Sequence.IdentityModel.Commands
{
    internal class LogoutCommand : ICommand
    {
        public const string Name = "Logout";
        /// <summary>
        /// Claim type read as a fallback for the NameID when the identity has no name.
        /// </summary>
        private const string NameIdentifierType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";
        private readonly ISamlOptions options;

        internal LogoutCommand(ISamlOptions options)
        {
            this.options = options;
        }

        #region [ ICommand members ]

        /// <summary>
        /// The ReturnUrl query value is read here and passed to the internal overload as
        /// returnPath.
        /// </summary>
        public CommandResult Run(HttpContextBase context)
        {
            var returnPath = context.Request.QueryString["ReturnUrl"];

            var result = Run(context, context.Request, context.Response, returnPath);

            return result;
        }

        #endregion [ ICommand members ]

        #region [ Internal methods ]

        /// <summary>
        /// The identity provider is taken from the context first, so both branches work with the
        /// same partner settings.
        /// </summary>
        internal CommandResult Run(HttpContextBase context, HttpRequestBase request, HttpResponseBase response, string returnPath)
        {
            var idpOptions = GetCurrentIdp(context);

            CommandResult result;

            // A null binding means no SAML message arrived on this request, which is the cue to
            // start logout rather than finish it.
            var binding = SamlBinding.Get(request);
            if (binding == null)
            {
                // Perform a service provider initiated logout.
                SendLogoutRequest(context, response, idpOptions);
                result = new CommandResult()
                {
                    TerminateLocalSession = true
                };

                // The binding may have set a redirect on the response. If so, that URL becomes the
                // 303 target; otherwise the result is a 200 with no Location.
                if (!string.IsNullOrEmpty(response.RedirectLocation))
                {
                    result.HttpStatusCode = HttpStatusCode.SeeOther;
                    result.Location = new Uri(response.RedirectLocation);
                }
                else
                {
                    result.HttpStatusCode = HttpStatusCode.OK;
                    result.Location = null;
                }

                Trace.TraceCommandResult(SelleZo.Sequence.Diagnostics.DiagnosticUtility.Host, result);

                return result;
            }

            binding.ReceiveLogoutMessage(request, out var samlRequestOrResponseXml, out var relayState, out var isRequest, out var isRedirectBindingResponse);

            // Verification runs before the request/response check. An unsigned inbound request is
            // therefore reported as a signature failure when signing is wanted.
            VerifyResponse(samlRequestOrResponseXml, idpOptions);
            if (isRequest)
            {
                throw new NotSupportedException();
            }

            // Receiving the response of a local initiated logout.
            var returnUrl = string.IsNullOrEmpty(relayState) ? null : new Uri(relayState);
            // The host check is skipped only when a ReturnUrl is configured, because
            // HandleResponse then redirects there and ignores the relay state. Otherwise a missing
            // or foreign relay state is refused.
            if (options?.ReturnUrl == null && (returnUrl == null || !IsApplicationHost(request, returnUrl)))
            {
                throw new SAMLProtocolException("The logout relay state does not refer to this application.");
            }

            result = HandleResponse(samlRequestOrResponseXml, relayState, options, returnUrl);
            return result;
        }

        #endregion [ Internal methods ]

        #region [ Private methods ]

        private IPartnerIdentityProviderOptions GetCurrentIdp(HttpContextBase context)
            => options.PartnerIdentityProviders.GetIdentityProviderOptions(context.GetIdentityProviderId());

        /// <summary>
        /// True only when the request URL is known, the target scheme is http or https, and both
        /// hosts match ignoring case. Port and path are not compared, so another port on the same
        /// host passes.
        /// </summary>
        private static bool IsApplicationHost(HttpRequestBase request, Uri url)
        {
            var requestUrl = request.Url;
            return requestUrl != null
                && (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps)
                && string.Equals(url.Host, requestUrl.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Only a success status yields a result: a 303 to the configured ReturnUrl, falling back
        /// to the relay-state URI. Any other status throws InvalidOperationException.
        /// </summary>
        private static CommandResult HandleResponse(
           XmlElement samlResponseXml,
           string relayState,
           ISamlOptions options,
           Uri returnUrl)
        {
            CommandResult result;

            var samlResponse = new LogoutResponse(samlResponseXml);
            if (samlResponse.IsSuccess())
            {
                result = new CommandResult()
                {
                    HttpStatusCode = HttpStatusCode.SeeOther,
                    Location = options?.ReturnUrl ?? returnUrl
                };
            }
            else
            {
                throw new InvalidOperationException();
            }

            return result;
        }

        /// <summary>
        /// The steps run in this order: check that outbound logout is allowed, build the request,
        /// require an endpoint URL, optionally sign the XML, then send. The binding receives
        /// AccessDenied.aspx under the application path as its error redirect.
        /// </summary>
        private void SendLogoutRequest(HttpContextBase context, HttpResponseBase response, IPartnerIdentityProviderOptions idp)
        {
            if (idp.DisableOutboundLogout)
            {
                throw new SAMLProtocolException($"Logout to the partner identity provider {idp.Name} is disabled.");
            }

            var logoutRequest = CreateLogoutRequest(context, idp);

            var logoutEndpointUrl = idp.SingleLogoutServiceUrl;
            if (string.IsNullOrEmpty(logoutEndpointUrl))
            {
                throw new SAMLConfigurationException($"A logout URL has not been configured for partner provider {idp.Name}.");
            }

            var binding = SamlBinding.Get(idp.SingleLogoutServiceBinding);
            var requestXml = logoutRequest.ToXml();
            if (idp.SignLogoutRequest)
            {
                // Signing is applied to the XML produced by ToXml after all fields are set. Any
                // change to that XML after signing would no longer match the signature.
                var cert = CertificateHelper.GetLocalServiceProviderSignatureCertificate(idp);
                SAMLMessageSignature.Generate(requestXml, cert.PrivateKey, cert, null, idp.DigestMethod, idp.SignatureMethod);
            }

            var redirectUrlOnError = context.Request.ResolveUrl(context.Request.ApplicationPath + "/AccessDenied.aspx");
            binding.SendLogoutRequest(response, idp, requestXml, logoutEndpointUrl, redirectUrlOnError);
        }

        /// <summary>
        /// Passes when any one certificate verifies. An empty certificate list always fails with
        /// ArgumentException.
        /// </summary>
        private static void VerifyResponseSignature(XmlElement samlResponseXml, IList<X509Certificate2> certificates)
        {
            if (!certificates.Any(certificate => SAMLMessageSignature.Verify(samlResponseXml, certificate)))
                throw new ArgumentException("The SAML response signature failed to verify.");
        }

        /// <summary>
        /// When the partner does not require signed responses, nothing is checked. Otherwise an
        /// unsigned message throws SAMLSignatureException before any certificates are loaded.
        /// </summary>
        private static void VerifyResponse(XmlElement samlResponseXml, IPartnerIdentityProviderOptions idp)
        {
            if (!idp.WantSAMLResponseSigned)
            {
                return;
            }

            if (!SAMLMessageSignature.IsSigned(samlResponseXml))
                throw new SAMLSignatureException("The SAML response isn't signed.");

            var certificates = CertificateHelper.GetPartnerIdentityProviderSignatureCertificates(idp);
            VerifyResponseSignature(samlResponseXml, certificates);
        }

        private LogoutRequest CreateLogoutRequest(HttpContextBase context, IPartnerIdentityProviderOptions idp)
        {
            var logoutRequest = new LogoutRequest();

            logoutRequest.Destination = idp.SingleLogoutServiceUrl;
            logoutRequest.Issuer = new Issuer(options.ServiceProvider.Name, null, null, idp.IssuerFormat, null);

            // Expiry is UTC now plus the configured lifetime. For example, a 5-minute lifetime at
            // 12:00 UTC gives a NotOnOrAfter of 12:05 UTC.
            var now = DateTime.UtcNow;
            logoutRequest.NotOnOrAfter = now.Add(idp.LogoutRequestLifeTime);

            // A blank identity name falls back to the name-identifier claim. The cast throws if
            // the identity is not a ClaimsIdentity, and with no such claim the NameID is built
            // from null.
            var userName = context.User.Identity.Name;
            if (string.IsNullOrWhiteSpace(userName))
            {
                userName = ((ClaimsIdentity)context.User.Identity).Claims
                .FirstOrDefault(c => c.Type == NameIdentifierType)?.Value;
            }

            logoutRequest.NameID = new NameID(userName);

            return logoutRequest;
        }

        #endregion [ Private methods ]
    }
}
