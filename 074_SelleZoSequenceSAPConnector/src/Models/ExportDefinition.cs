/*
 * Describes one export parameter with its name, data type, value, structure and fixed length, and
 * converts it to and from an <export> XML element. ToXml writes every attribute without any null
 * check, then a <fields> element built by calling StructureFieldDefinition.ToXml on each list
 * entry in order. Create mirrors it: it reads the same attribute names and appends one
 * StructureFieldDefinition for each fields/field child.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
    class ExportDefinition
    {
        public string Name;
        public string DataType;
        public string Passed;
        public string Variable;
        public string Value;
        public string StructureName;
        public string FixedLength;
        /// <summary>
        /// Create fills this list in document order and ToXml writes the entries in the same order,
        /// so field order survives a write-and-read cycle.
        /// </summary>
        public List<StructureFieldDefinition> StructureFields = new List<StructureFieldDefinition>();

        public ExportDefinition()
        {
        }

        public ExportDefinition( string name, string dataType, string passed, string variable, string value, string structureName, string fixedLength)
        {
            Name = name;
            DataType = dataType;
            Passed = passed;
            Variable = variable;
            Value = value;
            StructureName = structureName;
            FixedLength = fixedLength;
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("export");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("dataType", DataType);
            writer.WriteAttributeString("passed", Passed);
            writer.WriteAttributeString("variable", Variable);
            writer.WriteAttributeString("value", Value);
            writer.WriteAttributeString("structureName", StructureName);
            writer.WriteAttributeString("fixedLength", FixedLength.ToString());

            writer.WriteStartElement("fields");
            foreach (var str in StructureFields)
            {
                str.ToXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        public static ExportDefinition Create(XmlNode node)
        {
            var definition = new ExportDefinition();

            definition.Name = Helper.GetXmlAttributeValue(node, "name");
            // Unlike in ChangingDefinition, dataType gets "String" as its third argument here.
            // fixedLength gets String.Empty rather than null, so FixedLength holds a string even
            // when the attribute is missing.
            definition.DataType = Helper.GetXmlAttributeValue(node, "dataType", "String");
            definition.Passed = Helper.GetXmlAttributeValue(node, "passed", "False");
            definition.Variable = Helper.GetXmlAttributeValue(node, "variable", null);
            definition.Value = Helper.GetXmlAttributeValue(node, "value", null);
            definition.StructureName = Helper.GetXmlAttributeValue(node, "structureName", null);
            definition.FixedLength = Helper.GetXmlAttributeValue(node, "fixedLength", String.Empty);

            // The path "fields/field" is relative to node, so only field elements under this
            // export's own fields child are picked up, not those of other parameters.
            foreach (XmlNode fNode in node.SelectNodes("fields/field"))
            {
                definition.StructureFields.Add(StructureFieldDefinition.Create(fNode));
            }
            return definition;
        }
    }
}
