/*
 * Describes one function-table parameter, including a table name and a returned flag, and converts
 * it to and from a <table> XML element. ToXml writes all seven attributes, followed by a nested
 * <fields> element whose children come from StructureFieldDefinition.ToXml. Create reads those
 * attributes back and rebuilds StructureFields from the fields/field children. Returned and Passed
 * are kept as strings, not booleans.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SelleZo.Sequence.Process.Objects;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
    class FTableDefinition
    {
        public string Name;
        public string Returned;
        public string Passed;
        public string Variable;
        public string TableName;
        public string StructureName;
        public string FixedLength;
        public List<StructureFieldDefinition> StructureFields = new List<StructureFieldDefinition>();

        public FTableDefinition()
        {

        }

        public FTableDefinition(string name, string returned, string passed, string variable, string tableName, string structureName, string fixedLength)
        {
            Name = name;
            Returned = returned;
            Passed = passed;
            Variable = variable;
            TableName = tableName;
            StructureName = structureName;
            FixedLength = fixedLength;
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("table");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("returned", Returned);
            writer.WriteAttributeString("passed", Passed);
            writer.WriteAttributeString("variable", Variable);
            writer.WriteAttributeString("tableName", TableName);
            writer.WriteAttributeString("structureName", StructureName);
            writer.WriteAttributeString("fixedLength", FixedLength.ToString());

            // The fields wrapper is always written, so an empty list produces an empty <fields/>
            // element that Create reads back as zero entries.
            writer.WriteStartElement("fields");
            foreach (var str in StructureFields)
            {
                str.ToXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        public static FTableDefinition Create(XmlNode node)
        {
            var definition = new FTableDefinition();

            definition.Name = Helper.GetXmlAttributeValue(node, "name");
            // Both returned and passed get "False" as their third argument, so the flags stay
            // textual; any caller that needs a bool must parse them.
            definition.Returned = Helper.GetXmlAttributeValue(node, "returned", "False");
            definition.Passed = Helper.GetXmlAttributeValue(node, "passed", "False");
            definition.Variable = Helper.GetXmlAttributeValue(node, "variable", null);
            definition.TableName = Helper.GetXmlAttributeValue(node, "tableName", null);
            definition.StructureName = Helper.GetXmlAttributeValue(node, "structureName", null);
            // FixedLength gets String.Empty as its third argument, unlike Variable, TableName and
            // StructureName, which get null.
            definition.FixedLength = Helper.GetXmlAttributeValue(node, "fixedLength", String.Empty);

            foreach (XmlNode fNode in node.SelectNodes("fields/field"))
            {
                definition.StructureFields.Add(StructureFieldDefinition.Create(fNode));
            }
            return definition;
        }
    }
}
