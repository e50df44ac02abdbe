/*
 * Describes a schema object that is annotated but has no more specific descriptor. Its grid shows
 * a single annotation row, whose read-only state follows the lock flag of the tree node.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using SelleZo.Sequence.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;

    internal class XmlSchemaAnnotatedTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaAnnotated>
    {
        internal XmlSchemaAnnotatedTypeDescriptor(XmlSchemaAnnotated annotated, ICustomTypeDescriptor parent, bool isReadOnly) : base(annotated, parent, isReadOnly) { }
        /// <summary>
        /// The base descriptor is never consulted, so no property inherited from the object reaches
        /// the grid.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Only the annotation is shown, whatever filter is passed.
            return new PropertyDescriptorCollection(new PropertyDescriptor[]
            {
                new XmlSchemaAnnotationPropertyDescription(new ReadOnlyAttribute(IsReadOnly)),
            });
        }
    }
}
