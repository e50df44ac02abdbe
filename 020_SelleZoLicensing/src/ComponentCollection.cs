/*
 * Holds the Guids of the components a license grants. They are read from the child elements of its
 * XML node, written back both as XML and into the license digest, and IsGranted looks a Guid up in
 * that list.
 */
namespace SelleZo.Licensing
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// The Guids of the components a license grants, one &lt;component&gt; element each.
    /// </summary>
    public class ComponentCollection : LicenseElement
    {
        /// <summary>
        /// Holds boxed Guid values in element order, and duplicates are kept.
        /// </summary>
        private ArrayList components = new ArrayList();

        public ComponentCollection(License license)
            : base(license)
        {
        }

        public bool IsGranted(Guid componentGuid)
        {
            // Contains uses Equals, so a boxed Guid matches by value.
            return components.Contains(componentGuid);
        }

        public override void LoadProperties(XmlNode node)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                // Text and comment nodes are skipped, element names are not checked, and inner
                // text that is not a Guid makes the Guid constructor throw.
                if (childNode.NodeType == XmlNodeType.Element)
                    components.Add(new Guid(childNode.InnerText));
            }
        }

        protected override void WritePropertiesXmlTo(XmlWriter writer)
        {
            foreach (Guid component in components)
                writer.WriteElementString("component", component.ToString().ToLower());
        }

        protected override void WritePropertiesDigestTo(BinaryWriter writer)
        {
            foreach (Guid component in components)
            {
                // A tag string and the 16 raw bytes of each Guid are written in list order, so
                // reordering the components changes the digest.
                writer.Write("component");
                writer.Write(component.ToByteArray());
            }
        }
    }
}
