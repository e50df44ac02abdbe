/*
 * Builds the grid rows for a simple type: Name, a type row, Final, Id and the annotation. Name,
 * Final and Id wrap descriptors from the parent descriptor. The type and annotation rows are built
 * directly from the simple type and the shared read-only flag, so they appear whatever the parent
 * list holds.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using SelleZo.Sequence.Design.Web.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence.ComponentModel;

    internal class XmlSchemaSimpleTypeTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaSimpleType>
    {
        internal XmlSchemaSimpleTypeTypeDescriptor(XmlSchemaSimpleType simpleType, ICustomTypeDescriptor parent, bool isReadOnly) : base(simpleType, parent, isReadOnly) { }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            ReadOnlyAttribute readOnlyAttribute = new ReadOnlyAttribute(IsReadOnly);
            // Kept so that the type row below can be built from the object itself.
            XmlSchemaSimpleType simpleType = base.SchemaObject;
            XmlSchemaObjectPropertyDescription name = null;
            XmlSchemaSimpleTypeTypePropertyDescription type = null;
            XmlSchemaObjectPropertyDescription final = null;
            XmlSchemaObjectPropertyDescription id = null;

            foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
            {
                if (descriptor.Name == "Name")
                {
                    // Renaming the simple type makes the grid rebuild every row.
                    name = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, Cm.RefreshPropertiesAll, readOnlyAttribute);
                }
                else if (descriptor.Name == "Final")
                {
                    // Final and Id both sit under the Properties category, apart from Name and the
                    // type row.
                    final = new XmlSchemaObjectPropertyDescription(descriptor, Cm.PropertiesCategory, readOnlyAttribute);
                }
                else if (descriptor.Name == "Id")
                {
                    id = new XmlSchemaObjectPropertyDescription(descriptor, Cm.PropertiesCategory, readOnlyAttribute);
                }
            }

            // Unlike the element and attribute type rows, this one carries no refresh hint and no
            // editor attribute.
            type = new XmlSchemaSimpleTypeTypePropertyDescription(simpleType, Cm.GeneralCategory, readOnlyAttribute);

            // Rows appear in this order, with the annotation last. A slot stays null if the parent
            // list had no descriptor of that name.
            return new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                name,
                type,
                final,
                id,
                new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
            });
        }
    }
}
