/*
 * Produces the serialized form token for XSRF protection and, when asked, the matching HttpOnly
 * cookie token. The form token is built from the cookie token and given the nonce and the current
 * authenticated user name, which XsrfProtectionTokenValidator later compares. The serialized
 * result is cached in HttpContext.Items, so every call within one request returns the same string.
 */
namespace SelleZo.Sequence.Web.Security
{
    using System.Web;
    using System.Web.UI;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Web.Configuration;

    /// <summary>
    /// Generates XSRF protection tokens.
    /// </summary>
    public sealed class XsrfProtectionTokenGenerator
    {
        /// <summary>
        /// Read once, when the type is first used; configuration changes after that are not seen by
        /// this class.
        /// </summary>
        private static readonly bool enabledOnService = WebConfigurationSection.Current.Security.XsrfProtection.EnabledOnServices;
        private XsrfProtectionTokenPageSerializer serializer;

        /// <summary>
        /// Initializes a new instance of the <see cref="XsrfProtectionTokenGenerator" /> class.
        /// </summary>
        public XsrfProtectionTokenGenerator()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XsrfProtectionTokenGenerator" /> class.
        /// </summary>
        /// <param name="page">The page.</param>
        public XsrfProtectionTokenGenerator(Page page)
        {
            // A null page makes the serializer use its LosFormatter path instead of the page's
            // state formatter.
            this.serializer = new XsrfProtectionTokenPageSerializer(page);
        }

        /// <summary>
        /// Gets the XSRF token.
        /// </summary>
        /// <param name="setCookie">if set to <c>true</c> also generates the validation token and puts it in the HTTP response cookie.</param>
        /// <param name="context">The HTTP context.</param>
        /// <param name="nonce">The nonce.</param>
        /// <returns>XSRF token value. The same value for a single request (multiple calls).</returns>
        public string GetXsrfToken(bool setCookie, HttpContext context, string nonce = null)
        {
            Guard.ArgumentNotNull(nameof(context), context);

            string result;

            // If token generation is not enabled on this server
            if (!enabledOnService)
            {
                // This check comes after the null guard, so a null context throws even when token
                // generation is disabled.
                return string.Empty;
            }

            // Reuse the token already generated for this request.
            if (context.Items["XsrfToken"] != null)
            {
                // The first call's nonce and setCookie choice fix the token for the whole request;
                // arguments passed on later calls are ignored.
                result = (string)context.Items["XsrfToken"];
            }
            else
            {
                XsrfProtectionToken cookieToken;

                if (setCookie)
                {
                    // Generate or set the cookie token.
                    var cookieName = XsrfProtectionToken.GetTokenName(context.Request.ApplicationPath);
                    var cookie = context.Request.Cookies[cookieName];

                    if (cookie != null)
                    {
                        // An existing cookie is reused so its token value stays the same across
                        // requests; a cookie value that cannot be decoded throws from Deserialize.
                        cookieToken = this.serializer.Deserialize(cookie.Value);
                    }
                    else
                    {
                        cookieToken = XsrfProtectionToken.NewToken();

                        var serializedToken = this.serializer.Serialize(cookieToken);

                        var httpCookie = new HttpCookie(cookieName, serializedToken)
                        {
                            HttpOnly = true,
                        };

                        // Set replaces any cookie of the same name already queued on the response.
                        context.Response.Cookies.Set(httpCookie);
                    }
                }
                else
                {
                    // Without setCookie, the new token is not written to any cookie by this call.
                    cookieToken = XsrfProtectionToken.NewToken();
                }

                // Create the Form token from the cookie token
                var formToken = new XsrfProtectionToken(cookieToken)
                {
                    Nonce = nonce ?? string.Empty,
                    UserName = XsrfProtectionToken.GetAuthenticatedUserName(),
                };

                var serializedFormToken = this.serializer.Serialize(formToken);

                result = serializedFormToken;

                // Cached under the same key that is checked above, so later calls in this request
                // take the reuse branch.
                context.Items["XsrfToken"] = serializedFormToken;
            }

            return result;
        }
    }
}
