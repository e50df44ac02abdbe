using System;
using System.Security.Cryptography;
using System.Text;

namespace SelleZo.Sequence.Security.Crypto
{
    /// <summary>
    /// SHA-256 over the salt followed by the UTF-8 text, as Base64.
    /// </summary>
    public class SHA256HashProvider : IHashProvider
    {
        private readonly byte[] salt;

        public SHA256HashProvider(byte[] salt)
        {
            this.salt = salt ?? new byte[0];
        }

        public string ComputeHash(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            byte[] buffer = new byte[salt.Length + data.Length];
            Buffer.BlockCopy(salt, 0, buffer, 0, salt.Length);
            Buffer.BlockCopy(data, 0, buffer, salt.Length, data.Length);
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(buffer));
            }
        }
    }
}
