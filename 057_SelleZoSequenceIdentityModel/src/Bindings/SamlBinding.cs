/*
 * Maps SAML binding URIs to shared binding objects and drives the service-provider side of login
 * and logout over HTTP-Redirect or HTTP-POST. A caller picks a binding in one of two ways: by URI
 * from configuration, or by asking each binding whether it can read the incoming request.
 * SendLoginRequest builds an AuthnRequest from configuration, signs it when the binding allows,
 * and hands it to the subclass's protected overload for transport. The logout and response members
 * are plain transport that each subclass supplies.
 */
namespace SelleZo.Sequence.IdentityModel.Bindings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Xml;
    using global::ComponentSpace.SAML2.Assertions;
    using global::ComponentSpace.SAML2.Protocols;
    using SelleZo.Sequence.IdentityModel.Configuration;
    using SelleZo.Sequence.IdentityModel.Extensions;
    using SelleZo.Sequence.IdentityModel.Utils;
    using global::ComponentSpace.SAML2.Profiles.SSOBrowser;
    using global::ComponentSpace.SAML2.Profiles.SingleLogout;
    using System.Globalization;

    internal abstract class SamlBinding
    {
        /// <summary>
        /// One shared instance per binding, keyed by the exact URI string; the default string
        /// comparer makes the lookup ordinal and case-sensitive.
        /// </summary>
        private static readonly IDictionary<string, SamlBinding> bindings =
            new Dictionary<string, SamlBinding>
            {
                { "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect", new SamlRedirectBinding() },
                { "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST", new SamlPostBinding() }
            };

        /// <summary>
        /// Query parameter added to both the IdP single sign-on URL and the ACS URL, carrying the
        /// binding URI as its value.
        /// </summary>
        private const string bindingQueryParameter = "binding";

        /// <summary>
        /// Set by the base constructor; the two instances in the table load it when the static
        /// table is first built.
        /// </summary>
        protected readonly ISamlOptions configuration;

        public static SamlBinding Get(string bindingUri)
        {
            try
            {
                // A null URI makes the indexer throw ArgumentNullException, which is not caught
                // here; only a missing key becomes ArgumentException.
                return bindings[bindingUri];
            }
            catch (KeyNotFoundException keyNotFound)
            {
                throw new ArgumentException(
                    String.Format(
                        CultureInfo.InvariantCulture, 
                        "'{0}' is not a valid binding Uri. Have you forgotten to configure a binding for your identity provider?",
                        bindingUri),
                    keyNotFound);
            }
        }

        public static SamlBinding Get(HttpRequestBase request)
        {
            // Returns the first binding whose CanUnbind accepts the request, or null when none
            // does, because the default pair has a null Value. A POST with SAMLRequest or
            // SAMLResponse in its query string can satisfy both bindings, and then the
            // dictionary's enumeration order decides.
            return bindings.FirstOrDefault(b => b.Value.CanUnbind(request)).Value;
        }

        public abstract void SendLogoutRequest(
            HttpResponseBase response,
            IPartnerIdentityProviderOptions idp,
            XmlElement logoutRequestXml,
            string singleLogoutServiceUrl,
            string relayState);

        public abstract void ReceiveResponse(HttpRequestBase request, out XmlElement samlResponseXml, out string relayState);

        public abstract void RecieveLogoutResponse(HttpRequestBase request, out XmlElement samlResponseXml, out string relayState);

        public abstract void ReceiveLogoutMessage(
            HttpRequestBase request,
            out XmlElement samlResponseXml,
            out string relayState,
            out bool isRequest,
            out bool? isSigned);

        public void SendLoginRequest(
            HttpContextBase context,
            HttpRequestBase request,
            HttpResponseBase response,
            string idpName)
        {
            Issuer issuer = CreateIssuer();
            // Throws when the ReturnUrl query value is missing or points to another host; the
            // resolved URL is later sent as the relay state.
            string returnUrl = request.ResolveReturnUrl();

            IPartnerIdentityProviderOptions idp = configuration.PartnerIdentityProviders[idpName];
            // For example, a configured URL ending in /sso with the POST binding becomes
            // /sso?binding=urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST.
            string idpURL = String.Format(
                CultureInfo.InvariantCulture,
                "{0}?{1}={2}",
                idp.SingleSignOnServiceUrl,
                bindingQueryParameter,
                idp.SingleSignOnServiceBinding);

            XmlElement authnRequestXml = CreateAuthnRequest(request, issuer, idp);

            SendLoginRequest(request, response, idp, idpURL, returnUrl, authnRequestXml);
        }

        public abstract bool CanUnbind(HttpRequestBase request);

        protected SamlBinding()
        {
            configuration = ConfigurationUtil.GetConfiguration();
        }

        protected abstract void SendLoginRequest(
            HttpRequestBase request,
            HttpResponseBase response,
            IPartnerIdentityProviderOptions idp,
            string idpURL,
            string relayState,
            XmlElement authnRequestXml);

        /// <summary>
        /// Signs the XML when the IdP options ask for it; the redirect binding overrides this to
        /// return false.
        /// </summary>
        protected virtual bool ShouldSignAuthnRequest(IPartnerIdentityProviderOptions idp)
        {
            return idp.SignAuthnRequest;
        }
 
        private global::ComponentSpace.SAML2.Assertions.Issuer CreateIssuer()
        {
            return new global::ComponentSpace.SAML2.Assertions.Issuer(configuration.ServiceProvider.Name);
        }

        private XmlElement CreateAuthnRequest(HttpRequestBase request, global::ComponentSpace.SAML2.Assertions.Issuer issuer, IPartnerIdentityProviderOptions idp)
        {
            ILocalServiceProviderOptions serviceProvider = configuration.ServiceProvider;
            // An empty or whitespace ACS setting falls back to ModulePath plus /Acs; for example,
            // ModulePath saml gives ~/saml/Acs before it is resolved and gets the binding query
            // value appended.
            string acsPath = String.IsNullOrWhiteSpace(serviceProvider.AssertionConsumerServiceUrl)
                ? configuration.ModulePath + "/Acs"
                : serviceProvider.AssertionConsumerServiceUrl;

            string acsUrl = String.Format(
                CultureInfo.InvariantCulture,
                "{0}?{1}={2}",
                request.ResolveUrl("~/" + acsPath),
                bindingQueryParameter,
                idp.SingleSignOnServiceBinding);

            AuthnRequest authnRequest = new AuthnRequest()
            {
                Destination = idp.SingleSignOnServiceUrl,
                Issuer = issuer,
                ForceAuthn = false,
                NameIDPolicy = new NameIDPolicy(null, null, true),
                ProtocolBinding = idp.SingleSignOnServiceBinding,
                AssertionConsumerServiceURL = acsUrl
            };

            XmlElement authnRequestXml = authnRequest.ToXml();
            // The signature is added to the finished XML element, so it covers the final request.
            // The certificate lookup returns null when none is registered for this IdP, so signing
            // needs one configured.
            if (ShouldSignAuthnRequest(idp))
            {
                System.Security.Cryptography.X509Certificates.X509Certificate2 spSigningCert = CertificateHelper.GetLocalServiceProviderSignatureCertificate(idp);
                SAMLMessageSignature.Generate(authnRequestXml, spSigningCert.PrivateKey, spSigningCert);
            }
            
            return authnRequestXml;
        }
    }
}
