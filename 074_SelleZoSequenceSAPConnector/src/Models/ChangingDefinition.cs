/*
 * Holds one changing-parameter definition as plain string fields plus a list of structure fields,
 * and converts it to and from a <changing> XML element. ToXml writes the attributes and then a
 * nested <fields> element, handing each entry to StructureFieldDefinition.ToXml. Create reads the
 * same attribute names and rebuilds the list from every fields/field child in document order, so
 * the two methods work as a pair.
 */
using System.Collections.Generic;
using System.Xml;
using SelleZo.Sequence.Process.Objects;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
    class ChangingDefinition
    {

        public string Name;
        public string DataType;
        public string Passed;
        public string Variable;
        public string StructureName;
        public List<StructureFieldDefinition> StructureFields = new List<StructureFieldDefinition>();


        public ChangingDefinition()
        {
        }

        public ChangingDefinition(string name, string dataType, string passed, string variable, string structureName)
        {
            Name = name;
            DataType = dataType;
            Passed = passed;
            Variable = variable;
            StructureName = structureName;
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("changing");
            writer.WriteAttributeString("name", Name);
            // DataType, Variable and StructureName are written only when non-null. Create passes
            // null as the third argument for these three, so an omitted attribute reads back as
            // null.
            if (DataType != null) writer.WriteAttributeString("dataType", DataType);
            writer.WriteAttributeString("passed", Passed);
            if (Variable != null) writer.WriteAttributeString("variable", Variable);
            if (StructureName != null) writer.WriteAttributeString("structureName", StructureName);

            // The <fields> wrapper is written even when StructureFields is empty, which matches
            // the fields/field path that Create selects.
            writer.WriteStartElement("fields");
            foreach (var str in StructureFields)
            {
                str.ToXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
        public static ChangingDefinition Create(XmlNode node)
        {
            var definition = new ChangingDefinition();

            definition.Name = Helper.GetXmlAttributeValue(node, "name");
            definition.Passed = Helper.GetXmlAttributeValue(node, "passed", "False");
            definition.Variable = Helper.GetXmlAttributeValue(node, "variable", null);
            definition.DataType = Helper.GetXmlAttributeValue(node, "dataType", null);
            definition.StructureName = Helper.GetXmlAttributeValue(node, "structureName", null);

            foreach (XmlNode fNode in node.SelectNodes("fields/field"))
            {
                definition.StructureFields.Add(StructureFieldDefinition.Create(fNode));
            }
            return definition;
        }
    }
}
