/*
 * HTTP handler that starts a WS-Federation sign-in by redirecting to the identity provider.
 */
namespace SelleZo.Sequence.Web
{
    using System.IdentityModel.Services;
    using System.Web;

    public class WSFederationAuthenticationHttpHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Sign-in responses are not redirected again. Other requests go out with the ReturnUrl
            // query value and a persistent-session flag.
            if (!FederatedAuthentication.WSFederationAuthenticationModule.IsSignInResponse(new HttpRequestWrapper(context.Request)))
            {
                FederatedAuthentication.WSFederationAuthenticationModule.RedirectToIdentityProvider(string.Empty, context.Request["ReturnUrl"], true);
            }
        }
    }
}
