/*
 * Marks a field or property, possibly several times and also on derived types, with a
 * BlobResourceType. The parameterless constructor leaves that type at its default value.
 */
using System;

namespace SelleZo.Sequence.Data
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple=true, Inherited=true)]
    sealed class BlobResourceDescriptorAttribute : Attribute
    {
        internal BlobResourceDescriptorAttribute() { }
        internal BlobResourceDescriptorAttribute(BlobResourceType type)
        {
            this.BlobResourceType = type;
        }

        internal BlobResourceType BlobResourceType { get; set; }
    }
}
