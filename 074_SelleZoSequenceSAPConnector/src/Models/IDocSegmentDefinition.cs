/*
 * Holds one node of a tree of segment definitions, each with its own field list and child
 * segments, and saves or restores the whole tree as XML. ToXml writes a segment element and
 * recurses into every field and child segment, so one call on the root emits the full tree. Create
 * reads that layout back, recursing through childSegments/segment. Element and attribute names in
 * ToXml and Create must stay matched, or a saved tree reloads with parts missing.
 */
using System.Collections.Generic;
using System.Xml;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
    class IDocSegmentDefinition
    {
        public string Name;
        public string ClassName;
        public string CollectionName;
        public string Selected;
        public string Description;
        public List<IDocSegmentDefinition> ChildSegments = new List<IDocSegmentDefinition>();
        public List<IDocSegmentFieldDefinition> Fields = new List<IDocSegmentFieldDefinition>();
        public IDocSegmentDefinition() { }
        /// <summary>
        /// Only the class and collection names pass through Helper.ConvertNameToValidIdentifier
        /// here; Create assigns stored values unchanged, so reloaded names are not converted twice.
        /// </summary>
        public IDocSegmentDefinition(string name, string className, string collectionName, string selected, string description)
        {
            Name = name;
            ClassName = Helper.ConvertNameToValidIdentifier(className);
            CollectionName = Helper.ConvertNameToValidIdentifier(collectionName);
            Selected = selected;
            Description = description;
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("segment");
            writer.WriteAttributeString("name", this.Name);
            writer.WriteAttributeString("className", this.ClassName);
            writer.WriteAttributeString("collectionName", this.CollectionName);
            writer.WriteAttributeString("selected", this.Selected);
            // The description is written as CDATA inside a child element rather than as an
            // attribute, and Create reads it back from that element.
            writer.WriteStartElement("description"); writer.WriteCData(this.Description); writer.WriteEndElement();
            writer.WriteStartElement("fields");
            foreach (IDocSegmentFieldDefinition fld in this.Fields)
            {
                fld.ToXml(writer);
            }
            writer.WriteEndElement();
            // Fields come before child segments, and each child writes its own nested segment
            // element, so the output depth equals the tree depth.
            writer.WriteStartElement("childSegments");
            foreach (IDocSegmentDefinition childSeg in this.ChildSegments)
            {
                childSeg.ToXml(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        public static IDocSegmentDefinition Create(XmlNode node)
        {
            IDocSegmentDefinition segDef = new IDocSegmentDefinition();
            segDef.Name = Helper.GetXmlAttributeValue(node, "name");
            segDef.ClassName = Helper.GetXmlAttributeValue(node, "className", null);
            segDef.CollectionName = Helper.GetXmlAttributeValue(node, "collectionName", null);
            segDef.Selected = Helper.GetXmlAttributeValue(node, "selected", null);
            segDef.Description = Helper.GetXmlAttributeValue(node, "description", null);

            // The description attribute read above is only a fallback; any description child
            // element overrides it, and if there are several, the last one wins.
            foreach (XmlNode descNode in node.SelectNodes("description"))
            {
                segDef.Description = descNode.InnerText;
            }

            foreach (XmlNode fNode in node.SelectNodes("fields/field"))
            {
                segDef.Fields.Add(IDocSegmentFieldDefinition.Create(fNode));
            }

            // Only direct childSegments/segment paths under this node match; deeper segments are
            // picked up by the recursive Create call.
            foreach (XmlNode csNode in node.SelectNodes("childSegments/segment"))
            {
                segDef.ChildSegments.Add(Create(csNode));
            }

            return segDef;
        }
    }
}
