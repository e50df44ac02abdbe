using System;
using System.Security.Cryptography;

namespace SelleZo.Sequence.Security.Signing
{
    /// <summary>
    /// The secret that signs and checks URIs. <see cref="Create()"/> gives the application's key,
    /// made once per application domain, so a URI is checked by the application that signed it.
    /// </summary>
    public sealed class SignedUriKey
    {
        private static readonly SignedUriKey applicationKey = CreateApplicationKey();

        private SignedUriKey(byte[] key)
        {
            Key = key;
        }

        internal byte[] Key { get; private set; }

        public static SignedUriKey Create()
        {
            return applicationKey;
        }

        public static SignedUriKey Create(byte[] key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            return new SignedUriKey((byte[])key.Clone());
        }

        private static SignedUriKey CreateApplicationKey()
        {
            byte[] key = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(key);
            }
            return new SignedUriKey(key);
        }
    }
}
