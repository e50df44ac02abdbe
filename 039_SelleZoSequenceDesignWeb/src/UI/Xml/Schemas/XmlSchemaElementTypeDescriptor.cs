/*
 * Builds the grid rows for an element, choosing between two layouts. If RefName is set, the
 * element is a reference: it shows Id, min and max occurrence rows, and the annotation. If RefName
 * is empty, it is a named declaration: it adds Name, a type row, Abstract, Block, Final, Form, Id
 * and Nillable. Wrapped rows come from the parent descriptor filtered by the caller's attributes.
 * The occurrence, type and annotation rows are created directly. All rows share one read-only flag
 * from the tree node.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence.Design.Web.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;

    internal class XmlSchemaElementTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaElement>
    {
        internal XmlSchemaElementTypeDescriptor(XmlSchemaElement element, ICustomTypeDescriptor parent, bool isReadOnly) : base(element, parent, isReadOnly) { }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // One flag for every row, so locking the node locks the whole grid.
            ReadOnlyAttribute readOnlyAttribute = new ReadOnlyAttribute(IsReadOnly);
            XmlSchemaElement element = base.SchemaObject;

            //When XmlSchemaElement Contains Ref
            if (!element.RefName.IsEmpty)
            {
                // In the reference layout, Id is the only property taken from the parent list.
                XmlSchemaObjectPropertyDescription idRef = null;
                foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
                {
                    if (descriptor.Name == "Id")
                    {
                        idRef = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                    }
                }

                // The occurrence rows are added without checking the parent list, so they always
                // appear. A null idRef means the parent list had no Id descriptor.
                return new PropertyDescriptorCollection(new PropertyDescriptor[]
                {
                    idRef,
                    new XmlSchemaMinOccursPropertyDescription(readOnlyAttribute),
                    new XmlSchemaMaxOccursPropertyDescription(readOnlyAttribute),
                    new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
                });
            }
            //When XmlSchemaElement Contains Name
            else
            {
                // This is the declaration layout, used when RefName is empty.
                XmlSchemaObjectPropertyDescription nameRef = null;
                XmlSchemaElementTypePropertyDescription typeRef = null;
                XmlSchemaObjectPropertyDescription isAbstract = null;
                XmlSchemaObjectPropertyDescription block = null;
                XmlSchemaObjectPropertyDescription final = null;
                XmlSchemaObjectPropertyDescription form = null;
                XmlSchemaObjectPropertyDescription isNillable = null;
                XmlSchemaObjectPropertyDescription id = null;
                // Each matched name fills its own slot. Names not listed here are left out of the
                // grid.
                foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
                {
                    if (descriptor.Name == "Name")
                    {
                        // Renaming the element makes the grid rebuild every row.
                        nameRef = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, Cm.RefreshPropertiesAll, readOnlyAttribute);
                    }
                    else if (descriptor.Name == "IsAbstract")
                    {
                        // Labelled "Abstract" instead of the raw property name.
                        isAbstract = new XmlSchemaObjectPropertyDescription(descriptor, Cm.PropertiesCategory, new DisplayNameAttribute("Abstract"), readOnlyAttribute);
                    }
                    else if (descriptor.Name == "Block")
                    {
                        block = new XmlSchemaObjectPropertyDescription(descriptor, Cm.PropertiesCategory, readOnlyAttribute);
                    }
                    else if (descriptor.Name == "Final")
                    {
                        final = new XmlSchemaObjectPropertyDescription(descriptor, Cm.PropertiesCategory, readOnlyAttribute);
                    }
                    else if (descriptor.Name == "Form")
                    {
                        // Unlike the attribute descriptor, Form is shown here whatever the
                        // element's parent is.
                        form = new XmlSchemaObjectPropertyDescription(descriptor, Cm.PropertiesCategory, readOnlyAttribute);
                    }
                    else if (descriptor.Name == "IsNillable")
                    {
                        // Labelled "Nillable" instead of the raw property name.
                        isNillable = new XmlSchemaObjectPropertyDescription(descriptor, Cm.PropertiesCategory, new DisplayNameAttribute("Nillable"), readOnlyAttribute);
                    }
                    else if (descriptor.Name == "Id")
                    {
                        // In the declaration layout, Id sits under the Properties category. In the
                        // reference layout, it sits under General.
                        id = new XmlSchemaObjectPropertyDescription(descriptor, Cm.PropertiesCategory, readOnlyAttribute);
                    }
                }
                // The type row is built from the element itself, so it is present whatever the
                // parent list holds. Changing it refreshes all rows, and it carries the web type
                // editor attribute.
                typeRef = new XmlSchemaElementTypePropertyDescription(element, Cm.GeneralCategory, Cm.RefreshPropertiesAll, new EditorAttribute(typeof(XmlSchemaElementTypeWebUITypeEditor), typeof(SelleZo.Sequence.ComponentModel.IWebUITypeEditor)), readOnlyAttribute);

                // This is the fixed order of rows. Nillable follows Id, and the annotation comes
                // last. Any unmatched slot stays null.
                return new PropertyDescriptorCollection(new PropertyDescriptor[]
                {
                    nameRef,
                    typeRef,
                    new XmlSchemaMinOccursPropertyDescription(readOnlyAttribute),
                    new XmlSchemaMaxOccursPropertyDescription(readOnlyAttribute),
                    isAbstract,
                    block,
                    final,
                    form,
                    id,
                    isNillable,
                    new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
                });
            }
        }
    }
}
