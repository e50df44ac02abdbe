/*
 * Turns app-relative paths into absolute URLs on the current request's host, and checks that a
 * requested return URL stays on that host.
 */
namespace SelleZo.Sequence.IdentityModel.Extensions
{
    using System;
    using System.Web;

    internal static class HttpRequestExtensions
    {
        private const string ReturnUrlKey = "ReturnUrl";

        internal static string ResolveUrl(this HttpRequestBase request, string relativeUrl)
        {
            if (String.IsNullOrWhiteSpace(relativeUrl))
            {
                // A missing ReturnUrl query value ends up here, so ResolveReturnUrl throws for
                // requests that lack one.
                throw new ArgumentNullException(nameof(relativeUrl));
            }

            // For ~/home in an application rooted at /app, ToAbsolute gives /app/home, which is
            // then combined with the request's scheme, host and port.
            return new Uri(request.Url, VirtualPathUtility.ToAbsolute(relativeUrl)).ToString();
        }

        internal static string ResolveReturnUrl(this HttpRequestBase request)
        {
            string returnUrl = ResolveUrl(request, request.QueryString[ReturnUrlKey]);

            // Scheme, host and port are compared without regard to case; any difference rejects
            // the URL.
            if (Uri.Compare(
                    new Uri(returnUrl),
                    request.Url,
                    UriComponents.SchemeAndServer,
                    UriFormat.SafeUnescaped,
                    StringComparison.OrdinalIgnoreCase) != 0)
            {
                throw new ArgumentException("The return URL must refer to the current application host.", ReturnUrlKey);
            }

            return returnUrl;
        } 
    }
}
