using System.Security.Cryptography;
using System.Text;

namespace SelleZo.Sequence.Security.Secrets
{
    /// <summary>
    /// Used when no secrets data provider is configured: each secret is a fixed value derived from
    /// its key, the same on every installation.
    /// </summary>
    public class LegacySecretsProvider : ISecretsProvider
    {
        public byte[] GetSecret(string key)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }
    }
}
