/*
 * HTTP-POST transport for SAML messages: each member forwards to the matching ComponentSpace
 * HTTP-POST call. CanUnbind recognises a posted form that carries a SAML message. Login requests
 * arrive here already signed by the base class when the IdP options ask for it.
 */
namespace SelleZo.Sequence.IdentityModel.Bindings
{
    using System.Web;
    using System.Xml;
    using global::ComponentSpace.SAML2.Profiles.SSOBrowser;
    using global::ComponentSpace.SAML2.Profiles.SingleLogout;

    internal class SamlPostBinding : SamlBinding
    {
        public override void ReceiveResponse(HttpRequestBase request, out XmlElement samlResponseXml, out string relayState)
        {
            ServiceProvider.ReceiveSAMLResponseByHTTPPost(request, out samlResponseXml, out relayState);
        }

        public override void SendLogoutRequest(
            HttpResponseBase response, 
            IPartnerIdentityProviderOptions idp, 
            XmlElement logoutRequestXml,
            string singleLogoutServiceUrl, 
            string relayState) 
        {
            SingleLogoutService.SendLogoutRequestByHTTPPost(response, singleLogoutServiceUrl, logoutRequestXml, relayState);
        }

        public override void ReceiveLogoutMessage(
            HttpRequestBase request, 
            out XmlElement samlResponseXml, 
            out string relayState, 
            out bool isRequest, 
            out bool? isSigned)
        {
            // This path reports no signature status, so null here means unknown rather than
            // unsigned.
            isSigned = null;
            SingleLogoutService.ReceiveLogoutMessageByHTTPPost(request, out samlResponseXml, out relayState, out isRequest);
        }

        public override bool CanUnbind(HttpRequestBase request)
        {
            // Needs both the POST method and a SAMLResponse or SAMLRequest form field; a GET
            // carrying those names in the query string is left to the redirect binding.
            return request.HttpMethod == "POST" && (request.Form["SAMLResponse"] != null || request.Form["SAMLRequest"] != null);
        }

        public override void RecieveLogoutResponse(HttpRequestBase request, out XmlElement samlResponseXml, out string relayState)
        {
            SingleLogoutService.ReceiveLogoutResponseByHTTPPost(request, out samlResponseXml, out relayState);
        }

        protected override void SendLoginRequest(
            HttpRequestBase request,
            HttpResponseBase response,
            IPartnerIdentityProviderOptions idp, 
            string idpURL,
            string relayState, 
            XmlElement authnRequestXml)
        {
            // relayState is the return URL resolved and host-checked by the base SendLoginRequest.
            ServiceProvider.SendAuthnRequestByHTTPPost(response, idpURL, authnRequestXml, relayState);
        }
    }
}
