/*
 * Attribute for classes that pairs a filter metadata type name with a description. Both values are
 * set only by the constructors, and the one-argument form copies the name into the description.
 */
namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    using System;

    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class DashboardFilterMetadataAttribute : Attribute
    {
        /// <summary>
        /// Example: passing "Range" sets both MetaDataTypeName and MetaDataTypeDescription to
        /// "Range".
        /// </summary>
        public DashboardFilterMetadataAttribute(string metadataTypeName)
        {
            MetaDataTypeName = metadataTypeName;
            MetaDataTypeDescription = metadataTypeName;
        }

        public DashboardFilterMetadataAttribute(string metadataTypeName, string metadataTypeDescription)
        {
            MetaDataTypeName = metadataTypeName;
            MetaDataTypeDescription = metadataTypeDescription;
        }

        public string MetaDataTypeName { get; private set; }

        public string MetaDataTypeDescription { get; private set; }
    }
}
