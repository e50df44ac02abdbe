/*
 * Base for the Result types: a success flag and a message, serialized with the same element names
 * as LicenseResponse but not derived from it.
 */
namespace SelleZo.Licensing.Activation
{
    using System.Xml.Serialization;

    public class ServerRequestResult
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
