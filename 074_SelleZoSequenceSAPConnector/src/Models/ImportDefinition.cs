/*
 * Describes one import parameter, including a returned flag and an optional structure layout, and
 * converts it to and from an <import> XML element. ToXml writes the scalar attributes and then a
 * <fields> element filled by StructureFieldDefinition.ToXml for each entry. Create reads the same
 * names and rebuilds StructureFields from every fields/field child in document order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SelleZo.Sequence.Process.Objects;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
    class ImportDefinition
    {
        public string Name;
        public string DataType;
        public string Returned;
        public string Passed;
        public string Variable;
        public string StructureName;
        public string FixedLength;
        /// <summary>
        /// The order follows the field elements in the source XML, and ToXml writes them back in
        /// that order.
        /// </summary>
        public List<StructureFieldDefinition> StructureFields = new List<StructureFieldDefinition>();

        public ImportDefinition()
        {
        }

        public ImportDefinition(string name, string dataType, string returned, string passed, string variable, string structureName, string fixedLength)
        {
            Name = name;
            DataType = dataType;
            Returned = returned;
            Passed = passed;
            Variable = variable;
            StructureName = structureName;
            FixedLength = fixedLength;
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("import");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("dataType", DataType);
            writer.WriteAttributeString("returned", Returned);
            writer.WriteAttributeString("passed", Passed);
            writer.WriteAttributeString("variable", Variable);
            // structureName is the only attribute skipped when null. Create passes null as its
            // third argument, so an omitted attribute reads back as null.
            if (StructureName != null)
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

        public static ImportDefinition Create(XmlNode node)
        {
            var definition = new ImportDefinition();

            definition.Name = Helper.GetXmlAttributeValue(node, "name");
            // dataType gets "String" as its third argument, the same value that ExportDefinition
            // and StructureFieldDefinition use.
            definition.DataType = Helper.GetXmlAttributeValue(node, "dataType", "String");
            definition.Returned = Helper.GetXmlAttributeValue(node, "returned", "False");
            definition.Passed = Helper.GetXmlAttributeValue(node, "passed", "False");
            // Variable gets String.Empty as its third argument here, whereas ChangingDefinition,
            // ExportDefinition and FTableDefinition pass null for the same attribute.
            definition.Variable = Helper.GetXmlAttributeValue(node, "variable", String.Empty);
            definition.StructureName = Helper.GetXmlAttributeValue(node, "structureName", null);
            definition.FixedLength = Helper.GetXmlAttributeValue(node, "fixedLength", String.Empty);

            foreach (XmlNode fNode in node.SelectNodes("fields/field"))
            {
                definition.StructureFields.Add(StructureFieldDefinition.Create(fNode));
            }
            return definition;
        }
    }
}
