/*
 * Implements IUrlResolver by passing the relative URL to the request's ResolveUrl and returning
 * its result unchanged.
 */
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    public class UrlResolver : IUrlResolver
    {
        public string ResolveUrl(HttpRequestBase request, string relativeUrl)
        {
            return request.ResolveUrl(relativeUrl);
        }
    }
}
