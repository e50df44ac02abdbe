/*
 * Base of every request sent to the activation server. It holds the locale ID, serialized as the
 * lcid element.
 */
using System.Xml.Serialization;

namespace SelleZo.Licensing.Activation
{
    public class LicenseRequest
    {
        private int lcid;

        [XmlElement(ElementName = "lcid")]
        public int Lcid
        {
            get { return lcid; }
            set { lcid = value; }
        }

    }
}
