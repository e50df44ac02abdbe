/*
 * Reply to a reactivation, shaped like the activation reply: success flag and message from the
 * base, plus the signed license text and a license file name.
 */
namespace SelleZo.Licensing.Activation
{
    using System.Xml.Serialization;

    public class ReactivationResponse : LicenseResponse
    {
        private string licenseFileName;
        private string signedLicense;

        [XmlElement(ElementName = "licenseFileName")]
        public string LicenseFileName
        {
            get { return licenseFileName; }
            set { licenseFileName = value; }
        }

        [XmlElement(ElementName = "signedLicense")]
        public string SignedLicense
        {
            get { return signedLicense; }
            set { signedLicense = value; }
        }
    }
}
