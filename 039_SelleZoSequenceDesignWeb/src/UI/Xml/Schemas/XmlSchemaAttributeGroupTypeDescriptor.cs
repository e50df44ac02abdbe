/*
 * Builds the grid rows for an attribute group definition: Name, Id and an annotation row, all
 * sharing one read-only flag. Name appears only when the group sits directly under the schema.
 * Otherwise only Id and the annotation are filled in.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence.Design.Web.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;

    internal class XmlSchemaAttributeGroupTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaAttributeGroup>
    {
        internal XmlSchemaAttributeGroupTypeDescriptor(XmlSchemaAttributeGroup attributeGroup, ICustomTypeDescriptor parent, bool isReadOnly) : base(attributeGroup, parent, isReadOnly) { }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            ReadOnlyAttribute readOnlyAttribute = new ReadOnlyAttribute(IsReadOnly);
            // Read so that its Parent can decide whether the Name row is shown.
            XmlSchemaAttributeGroup attributeGroup = base.SchemaObject;
            XmlSchemaObjectPropertyDescription name = null;
            XmlSchemaObjectPropertyDescription id = null;

            foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
            {
                if (descriptor.Name == "Name")
                {
                    // For example, a group whose Parent is the XmlSchema gets a Name row. For any
                    // other parent, name stays null in the returned array.
                    if ((attributeGroup.Parent is XmlSchema))
                        name = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                }
                else if (descriptor.Name == "Id")
                {
                    // Id falls in the General category here, next to the name.
                    id = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                }
            }

            // The fixed order is name, id, then the annotation. A slot is null when skipped or
            // when the parent list lacked that name.
            return new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                name,
                id,
                new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
            });
        }
    }
}
