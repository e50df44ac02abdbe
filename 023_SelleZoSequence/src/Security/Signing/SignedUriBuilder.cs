using System;
using System.Globalization;
using System.Text;

namespace SelleZo.Sequence.Security.Signing
{
    /// <summary>
    /// Signs a URI: the result is the URI with its expiry time, the signed components and the
    /// HMAC added as query parameters.
    /// </summary>
    public class SignedUriBuilder
    {
        private readonly Uri uri;
        private readonly SignedUriKey key;
        private readonly string algorithm;

        public SignedUriBuilder(Uri uri, SignedUriKey key)
            : this(uri, key, SignedUriFormat.HmacSha256)
        {
        }

        public SignedUriBuilder(Uri uri, SignedUriKey key, string algorithm)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            this.uri = uri;
            this.key = key;
            this.algorithm = algorithm;
            SigningComponents = SignedUriComponents.Component;
        }

        /// <summary>
        /// When set, the URI is no longer valid after this time.
        /// </summary>
        public DateTime? ExpiryTime { get; set; }

        public SignedUriComponents SigningComponents { get; set; }

        public Uri Uri
        {
            get
            {
                SignedUriFormat.Split(uri, out string left, out string path, out string query, out string fragment);
                string expiry = ExpiryTime.HasValue
                    ? ToUniversal(ExpiryTime.Value).ToString(SignedUriFormat.ExpiryFormat, CultureInfo.InvariantCulture)
                    : string.Empty;
                string signature = SignedUriFormat.Sign(key, algorithm, SigningComponents, path, query, expiry);

                var text = new StringBuilder(left).Append('?');
                if (query.Length > 0)
                    text.Append(query).Append('&');
                if (expiry.Length > 0)
                    text.Append(SignedUriFormat.ExpiryParameter).Append('=').Append(expiry).Append('&');
                text.Append(SignedUriFormat.ComponentsParameter).Append('=').Append(((int)SigningComponents).ToString(CultureInfo.InvariantCulture));
                text.Append('&').Append(SignedUriFormat.SignatureParameter).Append('=').Append(signature);
                text.Append(fragment);
                return new Uri(text.ToString(), uri.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative);
            }
        }

        public override string ToString()
        {
            return Uri.ToString();
        }

        private static DateTime ToUniversal(DateTime time)
        {
            return time.Kind == DateTimeKind.Utc ? time : time.ToUniversalTime();
        }
    }
}
