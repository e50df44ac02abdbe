/*
 * Exposes the product name and Guid of a license, read through the LicenseElement indexer by
 * element name.
 */
namespace SelleZo.Licensing
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// The licensed product: its name and Guid.
    /// </summary>
    public class Product : LicenseElement
    {
        public Product(License license)
            : base(license)
        {
        }

        [XmlElement(ElementName = "name")]
        public string Name
        {
            get { return this["name"] as string; }
        }

        [XmlElement(ElementName = "guid")]
        public Guid Guid
        {
            get
            {
                object value = this["guid"];
                // A missing guid value reads as Guid.Empty instead of failing the unboxing cast.
                return value != null ? (Guid)value : Guid.Empty;
            }
        }
    }
}
