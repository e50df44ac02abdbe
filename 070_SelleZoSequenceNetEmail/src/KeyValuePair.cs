/*
 * A key and value that XmlSerializer writes as two XML attributes.
 */
using System.Xml.Serialization;

namespace SelleZo.Sequence.Net.Email
{
    public class KeyValuePair
    {
        [XmlAttribute]
        public string Key;
        [XmlAttribute]
        public string Value;
    }
}
