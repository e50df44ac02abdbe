/*
 * Builds the grid rows for a reference to a model group. The row kept in refName wraps the
 * parent's Id descriptor. Min and max occurrence rows are added unless the reference sits directly
 * under the schema. An annotation row is always last, and all rows share one read-only flag.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence.Design.Web.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;

    internal class XmlSchemaGroupRefTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaGroupRef>
    {
        internal XmlSchemaGroupRefTypeDescriptor(XmlSchemaGroupRef groupRef, ICustomTypeDescriptor parent, bool isReadOnly) : base(groupRef, parent, isReadOnly) { }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            ReadOnlyAttribute readOnlyAttribute = new ReadOnlyAttribute(IsReadOnly);
            // Read so that its Parent can decide whether the occurrence rows are offered.
            XmlSchemaGroupRef group = base.SchemaObject;
            XmlSchemaObjectPropertyDescription refName = null;
            XmlSchemaMinOccursPropertyDescription refMinOccurs = null;
            XmlSchemaMaxOccursPropertyDescription refMaxOccurs = null;

            foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
            {
                if (descriptor.Name == "Id")
                {
                    // The descriptor matched here is the one named Id, and it is wrapped in the
                    // General category.
                    refName = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                }
                else if (descriptor.Name == "MinOccursString")
                {
                    // If Parent is the XmlSchema, no occurrence row is created. For any other
                    // parent, the minimum row is built from the read-only flag alone.
                    if (!(group.Parent is XmlSchema))
                        refMinOccurs = new XmlSchemaMinOccursPropertyDescription(readOnlyAttribute);
                }
                else if (descriptor.Name == "MaxOccursString")
                {
                    // Same parent test as for the minimum, so both occurrence rows appear or
                    // neither does.
                    if (!(group.Parent is XmlSchema))
                        refMaxOccurs = new XmlSchemaMaxOccursPropertyDescription(readOnlyAttribute);
                }
            }

            // The order is refName, the occurrence rows, then the annotation. Skipped or unmatched
            // slots are null.
            return new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                refName,
                refMinOccurs,
                refMaxOccurs,
                new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
            });
        }
    }
}
