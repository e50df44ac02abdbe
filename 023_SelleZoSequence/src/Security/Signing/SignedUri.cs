using System;
using System.Globalization;

namespace SelleZo.Sequence.Security.Signing
{
    /// <summary>
    /// Checks a URI made by <see cref="SignedUriBuilder"/> against a key.
    /// </summary>
    public class SignedUri
    {
        public SignedUri(Uri uri, SignedUriKey key)
            : this(uri, key, SignedUriFormat.HmacSha256)
        {
        }

        public SignedUri(Uri uri, SignedUriKey key, string algorithm)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            SignedUriFormat.Split(uri, out string left, out string path, out string query, out string fragment);

            // The signing parameters are the last ones of the query; what is before them is the
            // original query.
            string signature = null, components = null, expiry = string.Empty;
            int start = query.Length;
            string[] parameters = query.Split('&');
            for (int i = parameters.Length - 1; i >= 0; i--)
            {
                string parameter = parameters[i];
                int equals = parameter.IndexOf('=');
                string name = equals >= 0 ? parameter.Substring(0, equals) : parameter;
                string value = equals >= 0 ? parameter.Substring(equals + 1) : string.Empty;
                if (name == SignedUriFormat.SignatureParameter && signature == null && components == null)
                    signature = value;
                else if (name == SignedUriFormat.ComponentsParameter && signature != null && components == null)
                    components = value;
                else if (name == SignedUriFormat.ExpiryParameter && components != null && expiry.Length == 0)
                    expiry = value;
                else
                    break;
                start -= parameter.Length + (i > 0 ? 1 : 0);
            }
            string originalQuery = query.Substring(0, Math.Max(start, 0));

            UnsignedUri = new Uri(left + (originalQuery.Length > 0 ? "?" + originalQuery : string.Empty) + fragment,
                uri.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative);

            int flags;
            if (signature == null || components == null
                || !int.TryParse(components, NumberStyles.Integer, CultureInfo.InvariantCulture, out flags))
            {
                Status = SignedUriStatus.NotSigned;
                return;
            }

            string expected = SignedUriFormat.Sign(key, algorithm, (SignedUriComponents)flags, path, originalQuery, expiry);
            if (!string.Equals(expected, signature, StringComparison.Ordinal))
            {
                Status = SignedUriStatus.Invalid;
                return;
            }

            if (expiry.Length > 0)
            {
                DateTime expiryTime;
                if (!DateTime.TryParseExact(expiry, SignedUriFormat.ExpiryFormat, CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out expiryTime))
                {
                    Status = SignedUriStatus.Invalid;
                    return;
                }
                if (expiryTime < DateTime.UtcNow)
                {
                    Status = SignedUriStatus.Expired;
                    return;
                }
            }

            Status = SignedUriStatus.Valid;
        }

        public SignedUriStatus Status { get; private set; }

        /// <summary>
        /// The URI without the signing parameters.
        /// </summary>
        public Uri UnsignedUri { get; private set; }
    }
}
