/*
 * Describes one field of a segment and saves or restores it as a field XML element; the segment
 * definition's ToXml and Create call into this class for every entry in its field list. Every
 * value, including length and offset, is kept as a string, so nothing is parsed or range-checked
 * here. A field written by ToXml and read by Create should come back with the same values.
 */
using System;
using System.Xml;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
    class IDocSegmentFieldDefinition
    {
        public string Name;
        public string MemberName;
        public string Default;
        public string DataType;
        public string Type;
        public string Length;
        public string Offset;
        public string Selected;
        public string Description;

        public IDocSegmentFieldDefinition() { }
        /// <summary>
        /// Only memberName goes through Helper.ConvertNameToValidIdentifier; every other argument,
        /// including name, is stored exactly as given.
        /// </summary>
        public IDocSegmentFieldDefinition(string name, string memberName, string defVal, string dataType, string type, string length, string offset, string selected, string description)
        {
            this.Name = name;
            this.MemberName = Helper.ConvertNameToValidIdentifier(memberName);
            this.Default = defVal;
            this.DataType = dataType;
            this.Type = type;
            this.Length = length;
            this.Offset = offset;
            this.Selected = selected;
            this.Description = description;
        }

        public void ToXml(XmlWriter writer)
        {
            // These attribute names must match the ones Create reads for a field to survive a save
            // and reload. The description goes into a CDATA child element instead of an attribute.
            writer.WriteStartElement("field");
            writer.WriteAttributeString("name", this.Name);
            writer.WriteAttributeString("memberName", this.MemberName);
            writer.WriteAttributeString("default", this.Default);
            writer.WriteAttributeString("dataType", this.DataType);
            writer.WriteAttributeString("type", this.Type);
            writer.WriteAttributeString("length", this.Length);
            writer.WriteAttributeString("offset", this.Offset);
            writer.WriteAttributeString("selected", this.Selected);
            writer.WriteStartElement("description"); writer.WriteCData(this.Description); writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds a field from one field element by reading each attribute back, without converting
        /// the member name again.
        /// </summary>
        public static IDocSegmentFieldDefinition Create(XmlNode node)
        {
            IDocSegmentFieldDefinition segFld = new IDocSegmentFieldDefinition();
            segFld.Name = Helper.GetXmlAttributeValue(node, "name");
            segFld.MemberName = Helper.GetXmlAttributeValue(node, "memberName", null);
            segFld.Default = Helper.GetXmlAttributeValue(node, "default", null);
            segFld.DataType = Helper.GetXmlAttributeValue(node, "dataType", null);
            segFld.Type = Helper.GetXmlAttributeValue(node, "type", null);
            segFld.Length = Helper.GetXmlAttributeValue(node, "length", null);
            segFld.Offset = Helper.GetXmlAttributeValue(node, "offset", null);
            segFld.Selected = Helper.GetXmlAttributeValue(node, "selected", null);
            segFld.Description = Helper.GetXmlAttributeValue(node, "description", null);

            // When both a description attribute and description elements exist, the element text
            // wins, and a later element overrides an earlier one.
            foreach (XmlNode descNode in node.SelectNodes("description"))
            {
                segFld.Description = descNode.InnerText;
            }

            return segFld;
        }
    }
}
