/*
 * Result of an activation: the usual success flag and message, plus the license XML returned as a
 * string.
 */
namespace SelleZo.Licensing.Activation
{
    using System.Xml.Serialization;

    public class ActivationResult : ServerRequestResult 
    {
        private string useLicenseXml;

        [XmlElement(ElementName = "useLicenseXml")]
        public string UseLicenseXml
        {
            get { return useLicenseXml; }
            set { useLicenseXml = value; }
        }
    }
}
