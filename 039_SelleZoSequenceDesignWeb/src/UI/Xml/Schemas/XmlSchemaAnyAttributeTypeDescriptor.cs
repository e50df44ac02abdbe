/*
 * Builds the grid rows for a wildcard attribute declaration. The descriptor walks the descriptors
 * that the parent type descriptor supplies and keeps only Id, Namespace and ProcessContents. It
 * wraps each one with the General category and the shared read-only flag, then appends an
 * annotation row that it creates itself.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence.Design.Web.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;

    internal class XmlSchemaAnyAttributeTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaAnyAttribute>
    {
        internal XmlSchemaAnyAttributeTypeDescriptor(XmlSchemaAnyAttribute anyAttribute, ICustomTypeDescriptor parent, bool isReadOnly) : base(anyAttribute, parent, isReadOnly) { }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // One ReadOnlyAttribute, built from the lock flag, is shared by every row, so all rows
            // lock or unlock together.
            ReadOnlyAttribute readOnlyAttribute = new ReadOnlyAttribute(IsReadOnly);
            XmlSchemaAnyAttribute anyAttribute = base.SchemaObject;
            XmlSchemaObjectPropertyDescription id = null;
            XmlSchemaObjectPropertyDescription nameSpace = null;
            XmlSchemaObjectPropertyDescription processContents = null;

            // Descriptors come from the parent descriptor, filtered by the caller's attributes.
            // Any name not matched below is dropped from the grid.
            foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
            {
                if (descriptor.Name == "Id")
                {
                    id = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                }
                else if (descriptor.Name == "Namespace")
                {
                    nameSpace = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                    // Set after construction and only on the namespace row.
                    nameSpace.ConvertEmptyStringToNull = true;
                }
                else if (descriptor.Name == "ProcessContents")
                {
                    // Gives the grid a spaced label in place of the raw property name.
                    processContents = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, new DisplayNameAttribute("Process Contents"), readOnlyAttribute);
                }
            }

            // Rows keep this fixed order, with the annotation last. A slot stays null when the
            // filtered parent list held no descriptor of that name.
            return new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                id,
                nameSpace,
                processContents,
                new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
            });
        }
    }
}
