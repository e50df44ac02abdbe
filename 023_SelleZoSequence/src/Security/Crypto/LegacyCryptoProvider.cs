using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SelleZo.Sequence.Security.Crypto
{
    /// <summary>
    /// The built-in provider: AES with a key derived from a fixed pass phrase, so values written by
    /// one installation can be read by another (configuration files, the toolkit's encryption tool).
    /// The output is Base64 of a random IV followed by the cipher text.
    /// </summary>
    public class LegacyCryptoProvider : ICryptoProvider
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("SelleZo.Sequence.Legacy");
        private static readonly byte[] Key = DeriveKey();

        private static byte[] DeriveKey()
        {
            using (var derive = new Rfc2898DeriveBytes("SelleZo.Sequence.Security.Crypto.LegacyCryptoProvider", Salt, 1000))
            {
                return derive.GetBytes(32);
            }
        }

        public string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(text);
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = new byte[aes.BlockSize / 8];
                if (data.Length < iv.Length)
                    throw new CryptographicException("The encrypted text is too short.");
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
