using System;
using System.Text;

namespace SelleZo.Sequence.SAPConnector.Utility
{
    /// <summary>
    /// Keeps a password of a stored connection string from being read at a glance: "###" and the
    /// base-64 of its UTF-8 bytes, each byte turned around. It is no encryption.
    /// </summary>
    internal static class Obfuscation
    {
        private const string Prefix = "###";

        internal static string Obfuscate(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)~bytes[i];
            return Prefix + Convert.ToBase64String(bytes);
        }

        internal static string Deobfuscate(string text)
        {
            byte[] bytes = Convert.FromBase64String(text.Substring(Prefix.Length));
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)~bytes[i];
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
