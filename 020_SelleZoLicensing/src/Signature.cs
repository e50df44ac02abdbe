using System.ComponentModel;
using System.IO;
using System.Security.Policy;
using System.Web;
using System.Xml.Serialization;
using SelleZo.Licensing.Constraints;
using SelleZo.Licensing.Utils;

namespace SelleZo.Licensing {
    /// <summary>
    /// Represents the cryptographic signature of a license.
    /// </summary>
    public class Signature : LicenseElement {
        /// <summary>
        /// Initializes a new instance of the <see cref="Signature"/> class.
        /// </summary> 
        public Signature()
            : base() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Signature"/> class bound to the given license.
        /// </summary> 
        public Signature(License license)
            : base(license) {
        }

        /// <summary>
        /// Gets or sets cryptographic signature method.
        /// </summary>
        public string Method {
            get {
                string url = this["method"] as string;
                // A missing or empty method falls back to the RSA-SHA1 XML signature identifier.
                return (StringUtil.IsNullOrEmpty(url)) ? "http://www.w3.org/2000/09/xmldsig#rsa-sha1" : url;
            }
            set {
                this["method"] = value;
            }
        }

        /// <summary>
        /// Gets or sets cryptographic signature value.
        /// </summary>
        public byte[] Value {
            get {
                // The value is null when it is missing or is not stored as a byte array.
                return this["value"] as byte[];
            }
            set {
                this["value"] = value;
            }
        }

        /// <summary>
        /// When overriden in derived class enables custom licensed values writting.
        /// </summary> 
        public override void WriteDigestTo(BinaryWriter writer) {
            // nothing to write here
            // just a signature data
        }
    }
}
