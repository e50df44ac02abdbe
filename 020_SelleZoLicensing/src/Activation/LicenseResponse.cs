/*
 * Base of the typed server replies. It holds whether the operation succeeded and a message, each
 * as its own XML element.
 */
namespace SelleZo.Licensing.Activation
{
    using System.Xml.Serialization;

    public class LicenseResponse
    {
        private bool succeeded;
        private string message;

        [XmlElement(ElementName = "succeeded")]
        public bool Succeeded
        {
            get { return succeeded; }
            set { succeeded = value; }
        }

        [XmlElement(ElementName = "message")]
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
    }
}
