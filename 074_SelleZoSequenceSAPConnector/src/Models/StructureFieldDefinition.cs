/*
 * Describes one field of a structure or table row, with its property mapping, RFC type, length,
 * decimals and offset. It converts to and from a single <field> element that has no children. The
 * parameter definitions in this namespace call ToXml for each entry inside their own <fields>
 * element, and call Create for each fields/field node they select.
 */
using System.Xml;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
    class StructureFieldDefinition
    {
        public string Name;
        public string Skip;
        public string Property;
        public string DataType;
        public string RFCType;
        /// <summary>
        /// Length, Decimals and Offset are kept as strings; nothing in this class parses them as
        /// numbers.
        /// </summary>
        public string Length;
        public string Decimals;
        public string Offset;

        public StructureFieldDefinition()
        {
        }

        public StructureFieldDefinition(string name, string skip, string property, string dataType, string rfcType, string length, string decimals, string offset)
        {
            Name = name;
            Skip = skip;
            Property = property;
            DataType = dataType;
            RFCType = rfcType;
            Length = length;
            Decimals = decimals;
            Offset = offset;
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("field");

            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("skip", Skip);
            writer.WriteAttributeString("property", Property);
            writer.WriteAttributeString("dataType", DataType);
            writer.WriteAttributeString("rfcType", RFCType);
            writer.WriteAttributeString("length", Length);
            writer.WriteAttributeString("decimals", Decimals);
            writer.WriteAttributeString("offset", Offset);

            writer.WriteEndElement();
        }

        public static StructureFieldDefinition Create(XmlNode node)
        {
            // Create passes "False" for skip and "CHAR", "1", "0" and "0" as the third arguments
            // for rfcType, length, decimals and offset. Name is read with no third argument, and
            // property gets null.
            return new StructureFieldDefinition
            {
                Name = Helper.GetXmlAttributeValue(node, "name"),
                Skip = Helper.GetXmlAttributeValue(node, "skip", "False"),
                Property = Helper.GetXmlAttributeValue(node, "property", null),
                DataType = Helper.GetXmlAttributeValue(node, "dataType", "String"),
                RFCType = Helper.GetXmlAttributeValue(node, "rfcType", "CHAR"),
                Length = Helper.GetXmlAttributeValue(node, "length", "1"),
                Decimals = Helper.GetXmlAttributeValue(node, "decimals", "0"),
                Offset = Helper.GetXmlAttributeValue(node, "offset", "0")
            };
        }
    }
}
