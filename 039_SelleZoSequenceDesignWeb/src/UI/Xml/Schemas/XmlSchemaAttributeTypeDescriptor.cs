/*
 * Builds the grid rows for an attribute, choosing between two layouts. When RefName is set, the
 * attribute is a reference and shows only Id, Use and the annotation. When RefName is empty, it is
 * a declaration and shows Name, a type row, the default and fixed values, Form, Id and the
 * annotation. Wrapped rows come from the parent descriptor's properties. The type and annotation
 * rows are created here. Every row shares one read-only flag.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence.Design.Web.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;

    internal class XmlSchemaAttributeTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaAttribute>
    {
        internal XmlSchemaAttributeTypeDescriptor(XmlSchemaAttribute attribute, ICustomTypeDescriptor parent, bool isReadOnly) : base(attribute, parent, isReadOnly) { }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            ReadOnlyAttribute readOnlyAttribute = new ReadOnlyAttribute(IsReadOnly);
            XmlSchemaAttribute attribute = base.SchemaObject;

            // A non-empty RefName means the attribute points to another declaration, so only the
            // reference's own settings are listed.
            if (!attribute.RefName.IsEmpty)
            {
                XmlSchemaObjectPropertyDescription use = null;
                XmlSchemaObjectPropertyDescription idRef = null;
                // Any descriptor besides Id and Use is ignored in the reference layout.
                foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
                {
                    if (descriptor.Name == "Id")
                    {
                        idRef = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                    }
                    else if (descriptor.Name == "Use")
                    {
                        use = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                    }
                }

                // Rows appear in this order. A slot stays null if the filtered parent list lacked
                // that name.
                return new PropertyDescriptorCollection(new PropertyDescriptor[]
                {
                    idRef,
                    use,
                    new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
                });
            }
            else
            {
                XmlSchemaObjectPropertyDescription name = null;
                XmlSchemaAttributeTypePropertyDescription type = null;
                XmlSchemaAttributeFixedOrDefaultPropertyDescription defaultValue = null;
                XmlSchemaAttributeFixedOrDefaultPropertyDescription fixedValue = null;
                XmlSchemaObjectPropertyDescription form = null;
                XmlSchemaObjectPropertyDescription id = null;
                foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
                {
                    if (descriptor.Name == "Name")
                    {
                        // Renaming the attribute makes the grid rebuild every row.
                        name = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, Cm.RefreshPropertiesAll, readOnlyAttribute);
                    }
                    else if (descriptor.Name == "Form")
                    {
                        // Form is offered only for attributes not declared directly under the
                        // schema. For a top-level attribute, form stays null.
                        if (!(attribute.Parent is XmlSchema))
                            form = new XmlSchemaObjectPropertyDescription(descriptor, Cm.PropertiesCategory, readOnlyAttribute);
                    }
                    else if (descriptor.Name == "DefaultValue")
                    {
                        // The default and fixed values use their own row type, labelled "Default"
                        // and "Fixed".
                        defaultValue = new XmlSchemaAttributeFixedOrDefaultPropertyDescription(descriptor, Cm.PropertiesCategory, new DisplayNameAttribute("Default"), readOnlyAttribute);
                    }
                    else if (descriptor.Name == "FixedValue")
                    {
                        fixedValue = new XmlSchemaAttributeFixedOrDefaultPropertyDescription(descriptor, Cm.PropertiesCategory, new DisplayNameAttribute("Fixed"), readOnlyAttribute);
                    }
                    else if (descriptor.Name == "Id")
                    {
                        // In the declaration layout, Id sits under the Properties category. In the
                        // reference layout, it sits under General.
                        id = new XmlSchemaObjectPropertyDescription(descriptor, Cm.PropertiesCategory, readOnlyAttribute);
                    }
                }

                // The type row is built from the attribute object rather than from a parent
                // descriptor, so it is present whatever the parent list holds. Changing it
                // refreshes all rows, and it carries a web editor attribute.
                type = new XmlSchemaAttributeTypePropertyDescription(attribute, Cm.GeneralCategory, Cm.RefreshPropertiesAll, new EditorAttribute(typeof(XmlSchemaElementTypeWebUITypeEditor), typeof(SelleZo.Sequence.ComponentModel.IWebUITypeEditor)), readOnlyAttribute);

                // This is the fixed order for the declaration layout, with the annotation last.
                // Any unmatched or skipped slot stays null.
                return new PropertyDescriptorCollection(new PropertyDescriptor[]
                {
                    name,
                    type,
                    defaultValue,
                    fixedValue,
                    form,
                    id,
                    new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
                });
            }
        }
    }
}
