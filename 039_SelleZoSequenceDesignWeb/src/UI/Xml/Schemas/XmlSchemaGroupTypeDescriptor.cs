/*
 * Builds the grid rows for a named model group definition. The Name row and the occurrence rows
 * depend on opposite tests of whether Parent is the XmlSchema. A top-level group therefore shows
 * Name but no occurrence rows, and any other placement shows occurrence rows but no Name. Id and
 * an annotation row are always present, and every row shares one read-only flag.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence.Design.Web.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;

    internal class XmlSchemaGroupTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaGroup>
    {
        internal XmlSchemaGroupTypeDescriptor(XmlSchemaGroup group, ICustomTypeDescriptor parent, bool isReadOnly) : base(group, parent, isReadOnly) { }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            ReadOnlyAttribute readOnlyAttribute = new ReadOnlyAttribute(IsReadOnly);
            // Its Parent drives both the Name test and the occurrence test below.
            XmlSchemaGroup group = base.SchemaObject;
            XmlSchemaObjectPropertyDescription name = null;
            XmlSchemaObjectPropertyDescription id = null;
            XmlSchemaMinOccursPropertyDescription refMinOccurs = null;
            XmlSchemaMaxOccursPropertyDescription refMaxOccurs = null;

            foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
            {
                if (descriptor.Name == "Name")
                {
                    // The Name row exists only when the group sits directly under the schema.
                    // Renaming the group refreshes all rows.
                    if ((group.Parent is XmlSchema))
                        name = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, Cm.RefreshPropertiesAll, readOnlyAttribute);
                }
                else if (descriptor.Name == "Id")
                {
                    // Id is wrapped in the General category whatever the parent is.
                    id = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                }
                else if (descriptor.Name == "MinOccursString")
                {
                    // This is the inverse of the Name test. For example, a group directly under
                    // the schema leaves refMinOccurs null.
                    if (!(group.Parent is XmlSchema))
                        refMinOccurs = new XmlSchemaMinOccursPropertyDescription(readOnlyAttribute);
                }
                else if (descriptor.Name == "MaxOccursString")
                {
                    // Same parent test as for the minimum, so both occurrence rows appear
                    // together.
                    if (!(group.Parent is XmlSchema))
                        refMaxOccurs = new XmlSchemaMaxOccursPropertyDescription(readOnlyAttribute);
                }
            }

            // The fixed order is name, id, the occurrence rows, then the annotation. Slots not
            // filled stay null.
            return new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                name,
                id,
                refMinOccurs,
                refMaxOccurs,
                new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
            });
        }
    }
}
