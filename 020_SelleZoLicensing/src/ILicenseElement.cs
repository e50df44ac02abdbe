/*
 * Contract for a part of a license that has a qualified XML name and can be loaded from an XML
 * node, written back as XML, and written to a binary digest.
 */
namespace SelleZo.Licensing
{
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Represents a license element.
    /// </summary>
    public interface ILicenseElement
    {
        XmlQualifiedName XmlQualifiedName { get; set; }
        void Load(XmlNode node);
        void WriteXmlTo(XmlWriter writer);
        void WriteDigestTo(BinaryWriter writer);
    }
}
