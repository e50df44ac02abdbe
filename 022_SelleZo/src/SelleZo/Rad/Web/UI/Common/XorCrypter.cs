/*
 * Turns strings into Base64 by XOR-ing their UTF-8 bytes with a repeating key, and turns such
 * Base64 back into strings. The overloads without a key argument get their key from EncryptionKey.
 * EncryptionKey tries the app setting first, then the machine decryption key, then a random
 * printable key, and caches the first non-null result for the process. The machine-key and
 * generated-key paths also try to write their key back into the app setting, and both do so under
 * a shared lock. XOR undoes itself, so Encrypt and Decrypt share xorBytes and differ only in the
 * Base64 and text conversions around it.
 */
using System;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Configuration;

namespace SelleZo.Rad.Web.UI.Common
{
    internal class XorCrypter
    {
        /// <summary>
        /// Serializes the configuration reads and writes in the key helpers; the EncryptionKey
        /// getter itself takes no lock.
        /// </summary>
        private static object thisLock = new object();
        private const string EncryptionKeyName = "SelleZo.Rad.Web.UI.DialogParametersEncryptionKey";
        /// <summary>
        /// Stays null until the first call to Encrypt(string) or Decrypt(string), and every later
        /// call reuses it.
        /// </summary>
        private static string _encryptionKey;
        
        private static string EncryptionKey
        {
            get
            {
                if (_encryptionKey == null)
                {
                    // A configured app setting wins over every derived key.
                    _encryptionKey = ConfigurationManager.AppSettings[EncryptionKeyName];

                    if (_encryptionKey == null)
                    {
                        _encryptionKey = ReadMachineDecryptionKey();
                    }

                    if (_encryptionKey == null)
                    {
                       _encryptionKey = GenerateAppSettingsKey();
                    }

                    if (_encryptionKey == null)
                    {
                        _encryptionKey = GetServerNameKey();
                    }

                    if (_encryptionKey == null)
                    {
                        _encryptionKey = "<fallback-encryption-key-placeholder>"; 
                    }
                }
                return _encryptionKey;
            }
        }

        private static string ReadMachineDecryptionKey()
        {
            string result = null;
            lock (thisLock)
            {
                try
                {
                    MachineKeySection machineKey = (MachineKeySection)WebConfigurationManager.GetSection("system.web/machineKey");
                    string decryptionKey = machineKey.DecryptionKey;
                    // Only a key of at least 48 characters is used, cut to exactly 48; a shorter
                    // one yields null so the next source is tried.
                    if (decryptionKey.Length >= 48)
                    {
                        decryptionKey = decryptionKey.Substring(0, 48);
                        result = decryptionKey;
                        // result is already set, so if the settings collection rejects this write,
                        // the caught exception still leaves the truncated key as the return value.
                        ConfigurationManager.AppSettings[EncryptionKeyName] = decryptionKey;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            return result;
        }

        private static string GenerateAppSettingsKey()
        {
            int keyLength = 48;
            byte[] keyBytes = new byte[keyLength];
            SelleZoRadRandom random = new SelleZoRadRandom();
            random.GetBytes(keyBytes);
            int i;
            // Maps each byte into 33..125, printable ASCII without space, so the ASCII decoding
            // below keeps every byte; for example 200 becomes 200 % 93 + 33 = 47, and 0 becomes
            // 33.
            for (i = 0; i < keyLength; i++)
                keyBytes[i] = Convert.ToByte((keyBytes[i] % 93) + 33);

            string key = Encoding.ASCII.GetString(keyBytes);
            lock (thisLock)
            {
                try
                {
                    // A failed write is ignored; the key is returned either way and then cached in
                    // _encryptionKey.
                    ConfigurationManager.AppSettings[EncryptionKeyName] = key;
                    return key;
                }
                catch (Exception)
                {
                    return key;
                }
            }
        }


        private static string GetServerNameKey()
        {
            try
            {
                string name = HttpContext.Current.Server.MachineName;
                string s = name;
                // Repeats the machine name until it has at least 48 characters, then cuts it to
                // 48; a 5-character name grows to 50 characters and is trimmed.
                while (s.Length < 48)
                {
                    s += name;
                }

                return s.Substring(0, 48);
            }
            catch (Exception)
            {
                // Any failure, such as having no current HttpContext, makes this source yield
                // null.
                return null;
            }
        }

        public static string Encrypt(string original)
        {
            return Encrypt(original, EncryptionKey);
        }

        public static string Decrypt(string encoded)
        {
            return Decrypt(encoded, EncryptionKey);
        }

		/// <summary>
        /// Encrypts the specified string using a key.
        /// </summary>
        /// <param name="original">The original.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public static string Encrypt(string original, string key)
        {
            CheckNotEmpty(key);
            // The key is used as UTF-8 bytes, so a non-ASCII key character adds several key bytes.
            return Convert.ToBase64String(xorBytes(GetStringBytes(original), GetStringBytes(key)));
        }

        /// <summary>
        /// Decrypts the specified string using a key.
        /// </summary>
        /// <param name="encoded">The encoded.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">
        /// The provided key is either null or empty!
        /// </exception>
        public static string Decrypt(string encoded, string key)
        {
            CheckNotEmpty(key);

            // Base64 '+' characters turn into spaces when the text goes through URL form decoding,
            // so spaces are turned back before decoding.
            if (encoded.Contains(" "))
            {
                encoded = encoded.Replace(" ", "+");
            }

            // Throws FormatException when the text is not valid Base64.
            byte[] tmp = Convert.FromBase64String(encoded);
            // Reads the result as UTF-8, matching the encoding Encrypt applied to the original.
            return Encoding.UTF8.GetString(xorBytes(tmp, GetStringBytes(key)));
        }

        private static void CheckNotEmpty(string key)
        {
            // A non-empty key always gives at least one UTF-8 byte, which xorBytes needs because
            // it reads keys[0] first.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("The provided key is either null or empty!");
            }
        }

        private static byte[] GetStringBytes(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }
        
        /// <summary>
        /// Xor's a byte array with a set of keys.
        /// </summary>
        /// <param name="source">The byte array to change.</param>
        /// <param name="keys">The keys for the array.</param>
        /// <returns></returns>
        private static byte[] xorBytes(byte[] source, byte[] keys)
        {
            int currentKeyBytePos = 0;

            for (int i = 0; i < source.Length; i++)
            {
                // Overwrites source in place while cycling through the key; with a 3-byte key,
                // source byte 4 uses key byte 1.
                source[i] = (byte)(source[i] ^ keys[currentKeyBytePos]);
                currentKeyBytePos = getNextKeyBytePos(keys, currentKeyBytePos);
            }
            return source;
        }

        private static int getNextKeyBytePos(byte[] keyBytes, int currentKeyBytePos)
        {
            // Wraps to 0 after the last key index, so positions run 0, 1, ..., Length-1, 0.
            if (currentKeyBytePos >= keyBytes.Length - 1)
                return 0;
            else
                return currentKeyBytePos + 1;
        }
    }
}
