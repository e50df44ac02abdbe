/*
 * Builds the grid rows for a model group compositor such as a sequence, choice or all. It shows Id
 * and an annotation row. It also shows min and max occurrence rows, unless the compositor is the
 * direct content of a named group definition. Wrapped rows come from the parent descriptor, and
 * all rows share one read-only flag.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence.Design.Web.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;

    internal class XmlSchemaGroupBaseTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaGroupBase>
    {
        internal XmlSchemaGroupBaseTypeDescriptor(XmlSchemaGroupBase group, ICustomTypeDescriptor parent, bool isReadOnly) : base(group, parent, isReadOnly) { }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            ReadOnlyAttribute readOnlyAttribute = new ReadOnlyAttribute(IsReadOnly);
            // Read so that its Parent can decide whether the occurrence rows are offered.
            XmlSchemaGroupBase groupBase = base.SchemaObject;
            XmlSchemaObjectPropertyDescription id = null;
            XmlSchemaMinOccursPropertyDescription refMinOccurs = null;
            XmlSchemaMaxOccursPropertyDescription refMaxOccurs = null;

            foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
            {
                if (descriptor.Name == "Id")
                {
                    id = new XmlSchemaObjectPropertyDescription(descriptor, Cm.GeneralCategory, readOnlyAttribute);
                }
                else if (descriptor.Name == "MinOccursString")
                {
                    // A compositor whose Parent is an XmlSchemaGroup gets no occurrence rows, so
                    // refMinOccurs stays null. Any other parent gets the row, built from the
                    // read-only flag alone.
                    if (!(groupBase.Parent is XmlSchemaGroup))
                        refMinOccurs = new XmlSchemaMinOccursPropertyDescription(readOnlyAttribute);
                }
                else if (descriptor.Name == "MaxOccursString")
                {
                    // Same test as for the minimum, so both occurrence rows appear together or not
                    // at all.
                    if (!(groupBase.Parent is XmlSchemaGroup))
                        refMaxOccurs = new XmlSchemaMaxOccursPropertyDescription(readOnlyAttribute);
                }
            }

            // The occurrence rows come first, then Id, then the annotation. Skipped or unmatched
            // slots are null.
            return new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                refMinOccurs,
                refMaxOccurs,
                id,
                new XmlSchemaAnnotationPropertyDescription(readOnlyAttribute),
            });
        }
    }
}
