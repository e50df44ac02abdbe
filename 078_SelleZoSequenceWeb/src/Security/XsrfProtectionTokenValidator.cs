/*
 * Checks an incoming request against its XSRF cookie. Both the cookie token and a second token,
 * read from a form field, a request header or a supplied parameter collection, are deserialized;
 * they must carry the same Value, and the second token's UserName must equal the current
 * authenticated user name and its nonce must match what the caller expects. Every failure throws
 * instead of returning a result, so a normal return means success. The overloads differ in where
 * the second token comes from, how the nonce is checked and which exception reports a missing
 * cookie.
 */
namespace SelleZo.Sequence.Web.Security
{
    using System.Collections.Specialized;
    using System.Web;
    using System.Web.UI;
    using SelleZo.Sequence.Web;
    using SelleZo.Sequence.Web.Configuration;
    using SelleZo.Sequence.Web.Utility;

    /// <summary>
    /// XSRF validation helper.
    /// </summary>
    public static class XsrfProtectionTokenValidator
    {
        /// <summary>
        /// Both names are read from configuration once, when the type is initialized.
        /// </summary>
        private static readonly string hiddenFieldName = WebConfigurationSection.Current.Security.XsrfProtection.HiddenFieldName;
        private static readonly string xsrfTokenHeaderName = WebConfigurationSection.Current.Security.XsrfProtection.TokenHeaderName;

        /// <summary>
        /// Validates the XSRF token against the <see cref="Page" />.
        /// </summary>
        /// <param name="page">The <see cref="Page" />.</param>
        /// <param name="nonce">The nonce used.</param>
        /// <exception cref="System.InvalidOperationException">
        /// XSRF cookie is missing.
        /// </exception>
        public static void Validate(Page page, string nonce)
        {
            // Built without a page, so decoding always goes through the LosFormatter path.
            var serializer = new XsrfProtectionTokenPageSerializer();
            // page is used without a null check, so a null page throws NullReferenceException.
            var cookieName = XsrfProtectionToken.GetTokenName(page.Request.ApplicationPath);
            var cookie = page.Request.Cookies[cookieName];

            // Validate the cookie
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
            {
                // Only this overload reports a missing cookie with InvalidOperationException; the
                // others throw the InvalidXsrfToken exception.
                throw new System.InvalidOperationException(Rs.ExXsrfProtection);
            }

            // A cookie that cannot be decoded throws from Deserialize.
            var cookieToken = serializer.Deserialize(cookie.Value);

            // Validate the form
            var serializedFormToken = page.Request.Form[hiddenFieldName];
            if (string.IsNullOrEmpty(serializedFormToken))
            {
                throw ThrowUtil.InvalidXsrfToken();
            }

            var formToken = serializer.Deserialize(serializedFormToken);

            // Ordinal comparison: the token values must match exactly, including case.
            if (!string.Equals(formToken.Value, cookieToken.Value, System.StringComparison.Ordinal))
            {
                throw ThrowUtil.InvalidXsrfToken();
            }

            // Also validate user name
            var userName = XsrfProtectionToken.GetAuthenticatedUserName();
            // A token fails if the authenticated user name has changed since the token was issued.
            if (!string.Equals(formToken.UserName, userName, System.StringComparison.Ordinal))
            {
                throw ThrowUtil.InvalidXsrfToken();
            }

            // Also validate nonce
            if (!string.Equals(formToken.Nonce, nonce, System.StringComparison.Ordinal))
            {
                // The generator stores a null nonce as an empty string, and string.Equals treats
                // null and empty as different, so such a token matches only an empty nonce here.
                throw ThrowUtil.InvalidXsrfToken();
            }
        }

        /// <summary>
        /// Validates the XSRF token in a given <see cref="HttpContext" />.
        /// </summary>
        /// <param name="httpContext">The HTTP context.</param>
        public static void Validate(HttpContext httpContext)
        {
            var serializer = new XsrfProtectionTokenPageSerializer();
            if (httpContext == null)
            {
                // A null context is reported as an invalid token, not as an argument error.
                throw ThrowUtil.InvalidXsrfToken();
            }

            var cookieName = XsrfProtectionToken.GetTokenName(httpContext.Request.ApplicationPath);
            var cookie = httpContext.Request.Cookies[cookieName];

            // Validate the cookie
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
            {
                throw ThrowUtil.InvalidXsrfToken();
            }

            var cookieToken = serializer.Deserialize(cookie.Value);

            // Validate the form
            var serializedFormToken = httpContext.Request.Headers[xsrfTokenHeaderName];
            // In this overload the second token comes from the configured request header.
            if (string.IsNullOrEmpty(serializedFormToken))
            {
                throw ThrowUtil.InvalidXsrfToken();
            }

            var formToken = serializer.Deserialize(serializedFormToken);

            if (!string.Equals(cookieToken.Value, formToken.Value, System.StringComparison.Ordinal))
            {
                // The same ordinal Value comparison as in the page overload.
                throw ThrowUtil.InvalidXsrfToken();
            }

            // Also validate user name
            var userName = XsrfProtectionToken.GetAuthenticatedUserName();
            if (!string.Equals(formToken.UserName, userName, System.StringComparison.Ordinal))
            {
                throw ThrowUtil.InvalidXsrfToken();
            }

            // Also validate nonce
            if (!string.IsNullOrEmpty(formToken.Nonce))
            {
                // Header tokens must carry no nonce; any non-empty nonce is rejected.
                throw ThrowUtil.InvalidXsrfToken();
            }
        }

        /// <summary>
        /// Validates the XSRF token in a given <see cref="HttpContext" />.
        /// </summary>
        /// <param name="httpContext">The HTTP context.</param>
        /// <param name="postParameters">The HTTP POST parameters.</param>
        public static void Validate(HttpContext httpContext, NameValueCollection postParameters)
        {
            var serializer = new XsrfProtectionTokenPageSerializer();
            if (httpContext == null)
            {
                throw ThrowUtil.InvalidXsrfToken();
            }

            var cookieName = XsrfProtectionToken.GetTokenName(httpContext.Request.ApplicationPath);
            var cookie = httpContext.Request.Cookies[cookieName];

            // Validate the cookie
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
            {
                throw ThrowUtil.InvalidXsrfToken();
            }

            var cookieToken = serializer.Deserialize(cookie.Value);

            // Validate the form
            var serializedFormToken = postParameters[hiddenFieldName];
            // postParameters is read by the configured hidden field name; a null collection throws
            // NullReferenceException.
            if (string.IsNullOrEmpty(serializedFormToken))
            {
                throw ThrowUtil.InvalidXsrfToken();
            }

            var formToken = serializer.Deserialize(serializedFormToken);

            if (!string.Equals(cookieToken.Value, formToken.Value, System.StringComparison.Ordinal))
            {
                throw ThrowUtil.InvalidXsrfToken();
            }

            // Also validate user name
            var userName = XsrfProtectionToken.GetAuthenticatedUserName();
            if (!string.Equals(formToken.UserName, userName, System.StringComparison.Ordinal))
            {
                throw ThrowUtil.InvalidXsrfToken();
            }

            // Also validate nonce
            if (!string.IsNullOrEmpty(formToken.Nonce))
            {
                // As with header tokens, only an empty nonce is accepted.
                throw ThrowUtil.InvalidXsrfToken();
            }
        }
    }
}
