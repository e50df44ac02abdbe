/*
 * Server reply to an activation. On top of the success flag and message from the base response, it
 * carries the signed license text and a license file name.
 */
namespace SelleZo.Licensing.Activation
{
    using System.Xml.Serialization;

    public class ActivationResponse : LicenseResponse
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
