/*
 * Describes a reference to an attribute group. Only an annotation row is exposed, and its
 * read-only state follows the tree node's lock flag.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence.Design.Web.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;

    internal class XmlSchemaAttributeGroupRefTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaAttributeGroupRef>
    {
        internal XmlSchemaAttributeGroupRefTypeDescriptor(XmlSchemaAttributeGroupRef attributeGroupRef, ICustomTypeDescriptor parent, bool isReadOnly) : base(attributeGroupRef, parent, isReadOnly) { }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Only the annotation is exposed.
            ReadOnlyAttribute readOnlyAttribute = new ReadOnlyAttribute(IsReadOnly);
            // The base descriptor is never asked for properties, so the caller's attribute filter
            // has no effect on the result.
            return new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
            });
        }
    }
}
