/*
 * HTTP-Redirect transport for SAML messages: logout requests, logout responses and login requests
 * go through ComponentSpace's redirect calls, which carry the message in the query string. The
 * login request XML arrives unsigned because ShouldSignAuthnRequest returns false here, and the SP
 * private key is handed to the library instead. CanUnbind looks only at the query string.
 */
namespace SelleZo.Sequence.IdentityModel.Bindings
{
    using System.Web;
    using System.Xml;
    using global::ComponentSpace.SAML2.Profiles.SSOBrowser;
    using global::ComponentSpace.SAML2.Profiles.SingleLogout;
    using SelleZo.Sequence.IdentityModel.Utils;

    internal class SamlRedirectBinding : SamlBinding
    {
        public override void ReceiveResponse(HttpRequestBase request, out XmlElement samlResponseXml, out string relayState)
        {
            // This binding never delivers a SAML login response; every call throws, so among these
            // bindings responses are received only through POST.
            throw new System.InvalidOperationException();
        }

        public override void SendLogoutRequest(
            HttpResponseBase response,
            IPartnerIdentityProviderOptions idp, 
            XmlElement logoutRequestXml, 
            string singleLogoutServiceUrl, 
            string relayState) 
        {
            SingleLogoutService.SendLogoutRequestByHTTPRedirect(response, singleLogoutServiceUrl, logoutRequestXml, relayState);
        }

        public override void RecieveLogoutResponse(HttpRequestBase request, out XmlElement samlResponseXml, out string relayState)
        {
            bool isSigned;
            // The signature flag reported by the library is discarded here.
            SingleLogoutService.ReceiveLogoutResponseByHTTPRedirect(request, out samlResponseXml, out relayState, out isSigned);
        }

        public override void ReceiveLogoutMessage(
            HttpRequestBase request,
            out XmlElement samlResponseXml, 
            out string relayState, 
            out bool isRequest, 
            out bool? isSigned)
        {
            bool signed;
            SingleLogoutService.ReceiveLogoutMessageByHTTPRedirect(request, out samlResponseXml, out relayState, out isRequest, out signed);
            // Unlike POST, the flag is always set, so callers get true or false here rather than
            // null.
            isSigned = signed;
        }

        public override bool CanUnbind(HttpRequestBase request)
        {
            // Any HTTP method matches, as long as either parameter is present in the query string.
            return request.QueryString["SAMLRequest"] != null || request.QueryString["SAMLResponse"] != null;
        }

        protected override bool ShouldSignAuthnRequest(IPartnerIdentityProviderOptions idp)
        {
            // The redirect binding signs the query string, so no XML signature is embedded.
            return false;
        }

        protected override void SendLoginRequest(
            HttpRequestBase request,
            HttpResponseBase response,
            IPartnerIdentityProviderOptions idp,
            string idpURL,
            string relayState, 
            XmlElement authnRequestXml)
        {
            // The SP private key is passed on every redirect login, whatever SignAuthnRequest
            // says. The XML itself is not signed for this binding.
            System.Security.Cryptography.X509Certificates.X509Certificate2 spSigningCert = CertificateHelper.GetLocalServiceProviderSignatureCertificate(idp);
            // relayState is the host-checked return URL that the base class passes in.
            ServiceProvider.SendAuthnRequestByHTTPRedirect(response, idpURL, authnRequestXml, relayState, spSigningCert.PrivateKey);
        }
    }
}
