namespace SelleZo.Sequence.Web.Security
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Web.Configuration;

    /// <summary>
    /// An XSRF token: the random value kept in the cookie, and the page/header copy of it that
    /// also carries the nonce and the name of the user it was issued to.
    /// </summary>
    internal sealed class XsrfProtectionToken
    {
        public XsrfProtectionToken()
        {
        }

        /// <summary>
        /// A copy of <paramref name="token"/>'s value and creation date (the form token made from
        /// the cookie token).
        /// </summary>
        public XsrfProtectionToken(XsrfProtectionToken token)
        {
            Value = token.Value;
            CreationDate = token.CreationDate;
        }

        public string Nonce { get; set; }

        public string Value { get; set; }

        public DateTime CreationDate { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// A token with a new random value.
        /// </summary>
        public static XsrfProtectionToken NewToken()
        {
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return new XsrfProtectionToken
            {
                Nonce = string.Empty,
                Value = Convert.ToBase64String(bytes),
                CreationDate = DateTime.UtcNow,
                UserName = string.Empty,
            };
        }

        /// <summary>
        /// The cookie name: the configured token name, made distinct per application path so that
        /// two applications on one host don't share the cookie.
        /// </summary>
        public static string GetTokenName(string applicationPath)
        {
            var section = WebConfigurationSection.Current;
            var tokenName = section != null ? section.Security.XsrfProtection.TokenName : "__SqXsrfTokenValue";

            if (string.IsNullOrEmpty(applicationPath) || applicationPath == "/")
            {
                return tokenName;
            }

            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(applicationPath.ToLowerInvariant()));
            return tokenName + "_" + encoded.TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// The name of the user the current request acts as; empty when nobody is signed in.
        /// </summary>
        public static string GetAuthenticatedUserName()
        {
            var user = SecurityManager.CurrentUser;
            if (user != null && user.Identity != null && user.Identity.IsAuthenticated)
            {
                return user.Identity.Name ?? string.Empty;
            }
            return string.Empty;
        }
    }
}
