/*
 * Builds the grid rows for the schema root: target namespace, version, attribute and element form
 * defaults, and block default. All of them are wrapped from the parent descriptor under the
 * General category. Unlike the other descriptors, it adds no annotation row. The target namespace
 * row stays read-only even when the node is unlocked.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;

    internal class XmlSchemaTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchema>
    {
        internal XmlSchemaTypeDescriptor(XmlSchema schema, ICustomTypeDescriptor parent, bool isReadOnly) : base(schema, parent, isReadOnly) { }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            ReadOnlyAttribute readOnlyAttribute = new ReadOnlyAttribute(IsReadOnly);
            XmlSchemaObjectPropertyDescription targetNamespace = null;
            XmlSchemaObjectPropertyDescription version = null;
            XmlSchemaObjectPropertyDescription attributeFormDefault = null;
            XmlSchemaObjectPropertyDescription elementFormDefault = null;
            XmlSchemaObjectPropertyDescription blockDefault = null;

            // Each descriptor name can match at most one of the independent tests below, so this
            // behaves like an else-if chain.
            foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
            {
                if (descriptor.Name == "TargetNamespace")
                {
                    // This row gets its own ReadOnlyAttribute(true) instead of the shared flag, so
                    // it can never be edited here.
                    targetNamespace = new XmlSchemaObjectPropertyDescription(descriptor,
                            Cm.GeneralCategory, new ReadOnlyAttribute(true));
                }
                if (descriptor.Name == "Version")
                {
                    // This and the remaining rows use the shared flag, so they follow the node's
                    // lock state.
                    version = new XmlSchemaObjectPropertyDescription(descriptor,
                            Cm.GeneralCategory, readOnlyAttribute);
                }
                if (descriptor.Name == "AttributeFormDefault")
                {
                    attributeFormDefault = new XmlSchemaObjectPropertyDescription(descriptor,
                            Cm.GeneralCategory, readOnlyAttribute);
                }
                if (descriptor.Name == "ElementFormDefault")
                {
                    elementFormDefault = new XmlSchemaObjectPropertyDescription(descriptor,
                            Cm.GeneralCategory, readOnlyAttribute);
                }
                if (descriptor.Name == "BlockDefault")
                {
                    blockDefault = new XmlSchemaObjectPropertyDescription(descriptor,
                            Cm.GeneralCategory, readOnlyAttribute);
                }
            }

            // These five rows appear in this fixed order. Any name missing from the filtered
            // parent list leaves its slot null.
            return new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                targetNamespace,
                version,
                attributeFormDefault,
                elementFormDefault,
                blockDefault
            });
        }
    }
}
