/*
 * Per-request bundle of the HTTP context and app configuration that the authentication handler
 * builds and hands to each stage.
 */
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Configuration;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    public class HandlingContext
    {
        internal HttpContextBase HttpContext
        {
            get; set;
        }

        internal IOpenIdConnectAppConfiguration Configuration
        {
            get; set;
        }
    }
}
