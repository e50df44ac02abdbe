/*
 * Base for constraints that store a hash in the license and later check live data against it. The
 * algorithm is an XML encryption algorithm URI held in the element's "method" entry and defaults
 * to SHA-512. The expected hash is held as bytes in the "value" entry. Derived classes implement
 * Validate, using ComputeHash to record a hash and VerifyHash to compare against it. Strings are
 * hashed as their UTF-8 bytes, and the static overloads resolve the algorithm through CryptoConfig
 * on every call.
 */
namespace SelleZo.Licensing.Constraints
{
    using System.Text;
    using System.Xml;
    using System.Security.Cryptography;
    using System.Management;
    using System.Web;
    using SelleZo.Licensing;
    using SelleZo.Licensing.Utils;

    /// <summary>
    ///  Constrains the hashed value.
    /// </summary>
    public abstract class HashedValueConstraint : Constraint
    {

        #region Constructor

        public HashedValueConstraint(License license)
            : base(license)
        {
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets the default hash method.
        /// </summary>
        /// <value>Xml SHA512 hash value.</value>
        public static string DefaultMethod
        {
            get
            {
                return "http://www.w3.org/2001/04/xmlenc#sha512";
            }
        }

        /// <summary>
        /// Gets or sets the hash method.
        /// </summary>
        /// <value>The name of the hash method.</value>
        public virtual string Method
        {
            get
            {
                // A missing or empty "method" entry falls back to DefaultMethod, so Method is
                // never empty when read.
                string method = this["method"] as string;
                if (!StringUtil.IsNullOrEmpty(method))
                    return method;

                return DefaultMethod;
            }

            set { this["method"] = value; }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The hash value.</value>
        public byte[] Value
        {
            get { return this["value"] as byte[]; }
            set { this["value"] = value; }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Validates the license manager.
        /// </summary>
        /// <param name="manager">The license validation manager.</param>
        public abstract override void Validate(LicenseValidationManager manager);

        /// <summary>
        /// Hashes the UTF-8 bytes of text with Method but leaves Value unchanged, unlike the
        /// byte-array overload below.
        /// </summary>
        protected byte[] ComputeHash(string text)
        {
            return HashedValueConstraint.ComputeHash(text, Method);
        }

        protected byte[] ComputeHash(byte[] data)
        {
            byte[] hashBytes = HashedValueConstraint.ComputeHash(data, Method);
            // Storing the result here overwrites the expected hash, so a later VerifyHash on this
            // instance compares against exactly these bytes.
            Value = hashBytes;

            return hashBytes;
        }

        protected static byte[] ComputeHash(string text, string method)
        {
            if (text == null)
            {
                ThrowUtil.ThrowArgumentNullException("text");
            }

            if (StringUtil.IsNullOrEmpty(method))
            {
                ThrowUtil.ThrowArgumentException("method");
            }

            return HashedValueConstraint.ComputeHash(Encoding.UTF8.GetBytes(text), method);
        }

        protected static byte[] ComputeHash(byte[] data, string method)
        {
            if (data == null)
            {
                ThrowUtil.ThrowArgumentNullException("data");
            }

            if (StringUtil.IsNullOrEmpty(method))
            {
                ThrowUtil.ThrowArgumentException("method");
            }


            // CryptoConfig maps the algorithm URI, such as the SHA-512 default, to an
            // implementation. An unrecognised name yields null rather than throwing, hence the
            // explicit check.
            HashAlgorithm hash = CryptoConfig.CreateFromName(method) as HashAlgorithm;
            if (hash == null)
            {
                ThrowUtil.ThrowLicenseException(ResourceStrings.ExCryptoHashAlgorithmNotSupported, method);
            }

            return hash.ComputeHash(data);
        }

        /// <summary>
        /// Verifies the hash value.
        /// </summary>
        /// <param name="text">Text to verify.</param>
        /// <returns>
        /// True - hash value match text, false - otherwise.
        /// </returns>
        protected bool VerifyHash(string text)
        {
            if (text == null)
            {
                ThrowUtil.ThrowArgumentNullException("text");
            }

            byte[] data = Encoding.UTF8.GetBytes(text);
            return VerifyHash(data);
        }

        /// <summary>
        /// Verifies the hash value.
        /// </summary>
        /// <returns>
        /// True - hash value match text, false - otherwise.
        /// </returns>
        protected bool VerifyHash(byte[] data)
        {
            // Uses the stored Value as the expected hash. If none was set, the static overload
            // rejects the null original data.
            return HashedValueConstraint.VerifyHash(Value, data, Method);
        }

        protected static bool VerifyHash(byte[] originalData, string text, string method)
        {
            if (originalData == null)
            {
                ThrowUtil.ThrowArgumentNullException("originalData");
            }

            // This overload refuses empty text, whereas the instance VerifyHash(string) lets an
            // empty string through to be hashed.
            if (StringUtil.IsNullOrEmpty(text))
            {
                ThrowUtil.ThrowArgumentException("text");
            }

            if (StringUtil.IsNullOrEmpty(method))
            {
                ThrowUtil.ThrowArgumentException("method");
            }

            byte[] data = Encoding.UTF8.GetBytes(text);
            return HashedValueConstraint.VerifyHash(originalData, data, method);
        }


        protected static bool VerifyHash(byte[] originalData, byte[] data, string method)
        {
            if (originalData == null)
            {
                ThrowUtil.ThrowArgumentNullException("originalData");
            }


            if (data == null)
            {
                ThrowUtil.ThrowArgumentNullException("data");
            }

            if (StringUtil.IsNullOrEmpty(method))
            {
                ThrowUtil.ThrowArgumentException("method");
            }

            HashAlgorithm hash = CryptoConfig.CreateFromName(method) as HashAlgorithm;
            if (hash == null)
            {
                ThrowUtil.ThrowLicenseException(ResourceStrings.ExCryptoHashAlgorithmNotSupported, method);
            }

            // Hashes the candidate data and compares it with the stored hash. For example, with
            // the SHA-512 default the fresh hash is 64 bytes, so a stored value of any other
            // length fails at the length check before any byte is compared.
            byte[] newOriginalData = hash.ComputeHash(data);
            if (originalData.Length != newOriginalData.Length)
            {
                return false;
            }

            // Returns false at the first differing byte; true only when every byte matches.
            for (int i = 0; i < originalData.Length; ++i)
            {
                if (originalData[i] != newOriginalData[i])
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
