/*
 * Reversibly scrambles strings by XORing their UTF-8 bytes with a repeating key and carrying the
 * result as Base64. The keyless Encrypt and Decrypt overloads use a key that is resolved once and
 * cached. The lookup tries each source in turn: an app setting, the first 48 characters of the
 * machine key's decryption key, a freshly generated 48-character key, a key built from the server
 * name, and finally a built-in constant. Both keyed overloads use the same XOR helper, so
 * decrypting with the same key restores the original text.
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
        #region private fields
        private const string EncryptionKeyName = "SelleZo.Rad.Web.UI.DialogParametersEncryptionKey";

        private const string DefaultEncryptionKey = "DEFAULT_ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Static, so once resolved it is shared by every keyless Encrypt and Decrypt call and both
        /// sides agree on one key.
        /// </summary>
        private static string _encryptionKey;
        #endregion

        #region private properties
        static private string EncryptionKey
        {
            get
            {
                // The chain below runs only while the cache is empty, and each step runs only if
                // every earlier source gave null.
                if (_encryptionKey == null)
                {
                    //first look it up in app settings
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
                        _encryptionKey = DefaultEncryptionKey;
                    }
                }
                return _encryptionKey;
            }
        }

        static private string ReadMachineDecryptionKey()
        {
            try
            {
                MachineKeySection section = (MachineKeySection)WebConfigurationManager.GetSection("system.web/machineKey");
                string decryptionKey = section.DecryptionKey;

                //for some reason sometimes the key has too many symbols
                if (decryptionKey.Length >= 48)
                {
                    decryptionKey = decryptionKey.Substring(0, 48);
                    try
                    {
                        // Storing the key in app settings means the first lookup in the chain
                        // returns it as well.
                        ConfigurationManager.AppSettings[EncryptionKeyName] = decryptionKey;
                    }
                    catch (Exception)
                    {
                        //the appsettings might not be writable; the key is still used
                    }
                    return decryptionKey;
                }
            }
            catch (Exception)
            {
                //if something goes wrong just skip reading and generate our own key
            }
            return null;
        }

        static private string GenerateAppSettingsKey()
        {
            //try to generate the key and store into appsettings
            int keyLength = 48;
            var keyBytes = new byte[keyLength];
            var rnd = new TelerikRandom();
            rnd.GetBytes(keyBytes);
            for (int i = 0; i < keyLength; i++)
            {
                // Maps each random byte into 33..126, the printable ASCII range: for example 200 %
                // 93 = 14, plus 33 gives 47. The ASCII string built next therefore has exactly 48
                // characters.
                keyBytes[i] = Convert.ToByte((keyBytes[i] % 93) + 33);
            }
            string encyptionKey = Encoding.ASCII.GetString(keyBytes);

            try
            {
                ConfigurationManager.AppSettings[EncryptionKeyName] = encyptionKey;
            }
            catch (Exception)
            {
                //the appsettings might not be writable; the generated key is still used
            }
            return encyptionKey;
        }

        static private string GetServerNameKey()
        {
            try
            {
                string machineName = HttpContext.Current.Server.MachineName;
                
                string key = machineName;
                // Repeats the name until it has at least 48 characters, then trims it: a
                // 10-character name repeated 5 times gives 50, which is cut to 48.
                while (key.Length < 48)
                {
                    key += machineName;
                }

                return key.Substring(0, 48);
            }
            catch (Exception)
            {
                return null; 
            }
        }
        #endregion

        #region encrypt/decrypt
        public static string Encrypt(string original)
        {
            return Encrypt(original, EncryptionKey);
        }

        public static string Decrypt(string encoded)
        {
            return Decrypt(encoded, EncryptionKey);
        }

        public static string Encrypt(string original, string key)
        {
            CheckNotEmpty(key);
            return Convert.ToBase64String(xorBytes(GetStringBytes(original), GetStringBytes(key)));
        }

        public static string Decrypt(string encoded, string key)
        {
            CheckNotEmpty(key);

            // Base64 uses '+', which URL form decoding turns into a space, so spaces are mapped
            // back before decoding.
            if (encoded.Contains(" "))
                encoded = encoded.Replace(" ", "+");

            byte[] encodedBytes = Convert.FromBase64String(encoded);

            // The decoded bytes are read as UTF-8, matching how Encrypt took the original's bytes.
            return Encoding.UTF8.GetString(xorBytes(encodedBytes, GetStringBytes(key)));
        }

        #endregion

        #region private helper methods

        static private void CheckNotEmpty(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("The provided key is either null or empty!");
            }
        }

        static private byte[] GetStringBytes(string s)
        {
            return UTF8Encoding.UTF8.GetBytes(s);
        }

        /// <summary>
        /// XORs the source array in place, cycling through the key bytes, and returns that same
        /// array. With a 3-byte key, source bytes 0..4 use key bytes 0,1,2,0,1. The key must be
        /// non-empty, which CheckNotEmpty ensures, or the first key index would be out of range.
        /// </summary>
        static private byte[] xorBytes(byte[] source, byte[] keys)
        {
            int currentKeyBytePos = 0;
            for (int i = 0; i < source.Length; i++)
            {
                source[i] = (byte)(source[i] ^ keys[currentKeyBytePos]);
                currentKeyBytePos = getNextKeyBytePos(keys, currentKeyBytePos);
            }
            return source;
        }

        static private int getNextKeyBytePos(byte[] keyBytes, int currentKeyBytePos)
        {
            // Advances to the next key byte and wraps to 0 after the last one.
            return (currentKeyBytePos < (keyBytes.Length - 1)) ? currentKeyBytePos + 1 : 0;
        }
        #endregion
    }
}
