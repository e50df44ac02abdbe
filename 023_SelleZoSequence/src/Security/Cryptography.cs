using SelleZo.Sequence.Security.Crypto;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Encrypts and decrypts stored values through the providers the engine registers
    /// (<see cref="CryptoServices"/>); until then the legacy provider is used.
    /// </summary>
    public static class Cryptography
    {
        private static ICryptoProvider cryptoProvider = new LegacyCryptoProvider();
        private static IHashProvider hashProvider;

        public static void RegisterProviders(IHashProvider hashProvider, ICryptoProvider cryptoProvider)
        {
            Cryptography.hashProvider = hashProvider;
            Cryptography.cryptoProvider = cryptoProvider;
        }

        public static string Encrypt(string text)
        {
            return cryptoProvider.Encrypt(text);
        }

        public static string Decrypt(string text)
        {
            return cryptoProvider.Decrypt(text);
        }
    }
}
