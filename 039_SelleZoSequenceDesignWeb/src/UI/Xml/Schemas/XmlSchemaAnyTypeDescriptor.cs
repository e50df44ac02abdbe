/*
 * Builds the grid rows for a wildcard element. The descriptor scans the parent descriptor's
 * properties, filtered by the caller's attributes. It keeps Id, Namespace and ProcessContents as
 * wrapped rows in the General category. It swaps the two occurrence strings for dedicated min and
 * max occurrence rows. An annotation row is always appended. Every row shares one read-only flag
 * taken from the tree node.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence.Design.Web.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;

    internal class XmlSchemaAnyTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaAny>
    {
        internal XmlSchemaAnyTypeDescriptor(XmlSchemaAny any, ICustomTypeDescriptor parent, bool isReadOnly) : base(any, parent, isReadOnly) { }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Shared by every row, so a locked node makes the whole grid read-only.
            ReadOnlyAttribute readOnlyAttribute = new ReadOnlyAttribute(IsReadOnly);
            XmlSchemaAny xsdAny = base.SchemaObject;

            XmlSchemaObjectPropertyDescription id = null;
            XmlSchemaObjectPropertyDescription nameSpace = null;
            XmlSchemaMinOccursPropertyDescription refMinOccurs = null;
            XmlSchemaMaxOccursPropertyDescription refMaxOccurs = null;
            XmlSchemaObjectPropertyDescription processContents = null;

            foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
            {
                // The parent descriptor itself is not wrapped. Its presence only decides whether
                // the dedicated occurrence row appears, and that row is built from the read-only
                // flag alone.
                if (descriptor.Name == "MinOccursString")
                {
                    refMinOccurs = new XmlSchemaMinOccursPropertyDescription(readOnlyAttribute);
                }
                else if (descriptor.Name == "MaxOccursString")
                {
                    refMaxOccurs = new XmlSchemaMaxOccursPropertyDescription(readOnlyAttribute);
                }
                else if (descriptor.Name == "Id")
                {
                    id = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                }
                else if (descriptor.Name == "Namespace")
                {
                    nameSpace = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                    // Only the namespace row gets this setting.
                    nameSpace.ConvertEmptyStringToNull = true;
                }
                else if (descriptor.Name == "ProcessContents")
                {
                    // Shown as "Process Contents" instead of the raw property name.
                    processContents = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, new DisplayNameAttribute("Process Contents"), readOnlyAttribute);
                }
            }

            // The occurrence rows come first and the annotation comes last. Any slot whose name
            // was not found in the parent list stays null.
            return new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                refMinOccurs,
                refMaxOccurs,
                id,
                nameSpace,
                processContents,
                new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
            });
        }
    }
}
