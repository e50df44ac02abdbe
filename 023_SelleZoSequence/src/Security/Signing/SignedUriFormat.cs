using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace SelleZo.Sequence.Security.Signing
{
    /// <summary>
    /// Shared by <see cref="SignedUriBuilder"/> and <see cref="SignedUri"/>: the signature travels as
    /// query parameters appended after the original ones (expiry time, signed components, signature),
    /// and the HMAC covers the components' text, the expiry and the component flags.
    /// </summary>
    internal static class SignedUriFormat
    {
        internal const string HmacSha256 = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256";
        internal const string ExpiryParameter = "sqexp";
        internal const string ComponentsParameter = "sqsc";
        internal const string SignatureParameter = "sqsig";
        internal const string ExpiryFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// Splits a URI (absolute or relative) into the text before the query and the query without '?'.
        /// </summary>
        internal static void Split(Uri uri, out string left, out string path, out string query, out string fragment)
        {
            string text = uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString;
            fragment = string.Empty;
            int hash = text.IndexOf('#');
            if (hash >= 0)
            {
                fragment = text.Substring(hash);
                text = text.Substring(0, hash);
            }
            int mark = text.IndexOf('?');
            left = mark >= 0 ? text.Substring(0, mark) : text;
            query = mark >= 0 ? text.Substring(mark + 1) : string.Empty;
            path = uri.IsAbsoluteUri ? uri.AbsolutePath : left;
        }

        internal static string Sign(SignedUriKey key, string algorithm, SignedUriComponents components, string path, string query, string expiry)
        {
            if (algorithm != HmacSha256)
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "The signature algorithm '{0}' is not supported.", algorithm));

            var text = new StringBuilder();
            text.Append(((int)components).ToString(CultureInfo.InvariantCulture)).Append('\n');
            text.Append((components & SignedUriComponents.Path) != 0 ? path : string.Empty).Append('\n');
            text.Append((components & SignedUriComponents.Query) != 0 ? query : string.Empty).Append('\n');
            text.Append((components & SignedUriComponents.ExpiryTime) != 0 ? expiry : string.Empty);

            using (var hmac = new HMACSHA256(key.Key))
            {
                byte[] mac = hmac.ComputeHash(Encoding.UTF8.GetBytes(text.ToString()));
                return Convert.ToBase64String(mac).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }
    }
}
