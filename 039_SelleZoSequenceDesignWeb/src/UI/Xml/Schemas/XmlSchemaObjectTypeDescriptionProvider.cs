namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using System;
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence.Xml;

    ///<summary>
    /// Provides a custom <see cref="System.ComponentModel.TypeDescriptionProvider"/> for <see cref="XmlSchemaObject"/>.
    ///</summary>
    public class XmlSchemaObjectTypeDescriptionProvider : TypeDescriptionProvider
    {
        ///<summary>
        /// Creates a new instance of <see cref="XmlSchemaObjectTypeDescriptionProvider"/>.
        ///</summary>
        public XmlSchemaObjectTypeDescriptionProvider()
            : base(TypeDescriptor.GetProvider(typeof(XmlSchemaObject)))
        {
        }

        ///<summary>
        /// Gets a custom type descriptor for the given type and object.
        ///</summary>
        ///<param name="objectType">The type of object for which to retrieve the type descriptor.</param>
        ///<param name="instance">An instance of the type.  Can be null if no instance was passed to the <see cref="System.ComponentModel.TypeDescriptor"/>.</param>
        ///<returns>
        ///An <see cref="System.ComponentModel.ICustomTypeDescriptor"/> that can provide metadata for the type.
        ///</returns>
        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, Object instance)
        {
            // Only tree nodes get a custom descriptor. A bare XmlSchemaObject or any other
            // instance falls through to the base provider, which gives the default description.
            IXmlSchemaObjectTreeNode node = instance as IXmlSchemaObjectTreeNode;

            if (node == null)
                return base.GetTypeDescriptor(objectType, instance);

            // The read-only flag comes from the node, not the schema object, so the same schema
            // object can appear editable or locked depending on the node that wraps it.
            bool isReadOnly = node.IsReadOnly;
            XmlSchemaObject schemaObject = node.SchemaObject;
            // The default descriptor is fetched for the runtime type of the wrapped schema object,
            // not for the node, so each subclass descriptor filters the schema object's real
            // properties.
            ICustomTypeDescriptor parent = base.GetTypeDescriptor(schemaObject.GetType(), schemaObject);

            // Order matters: the more specific types are tested before the base types they derive
            // from. XmlSchemaAnnotated is the base of almost every type above, so it must stay
            // last, or it would capture them all.
            if (schemaObject is XmlSchema)
            {
                return new XmlSchemaTypeDescriptor((XmlSchema)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaElement)
            {
                return new XmlSchemaElementTypeDescriptor((XmlSchemaElement)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaGroup)
            {
                return new XmlSchemaGroupTypeDescriptor((XmlSchemaGroup)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaGroupRef)
            {
                return new XmlSchemaGroupRefTypeDescriptor((XmlSchemaGroupRef)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaAny)
            {
                return new XmlSchemaAnyTypeDescriptor((XmlSchemaAny)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaAttribute)
            {
                return new XmlSchemaAttributeTypeDescriptor((XmlSchemaAttribute)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaAttributeGroup)
            {
                return new XmlSchemaAttributeGroupTypeDescriptor((XmlSchemaAttributeGroup)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaAttributeGroupRef)
            {
                return new XmlSchemaAttributeGroupRefTypeDescriptor((XmlSchemaAttributeGroupRef)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaAnyAttribute)
            {
                return new XmlSchemaAnyAttributeTypeDescriptor((XmlSchemaAnyAttribute)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaGroupBase)
            {
                return new XmlSchemaGroupBaseTypeDescriptor((XmlSchemaGroupBase)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaSimpleType)
            {
                return new XmlSchemaSimpleTypeTypeDescriptor((XmlSchemaSimpleType)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaComplexType)
            {
                return new XmlSchemaComplexTypeTypeDescriptor((XmlSchemaComplexType)schemaObject, parent, isReadOnly);
            }
            else if (schemaObject is XmlSchemaAnnotated)
            {
                return new XmlSchemaAnnotatedTypeDescriptor((XmlSchemaAnnotated)schemaObject, parent, isReadOnly);
            }
            else
            {
                // Any other schema object gets a descriptor that is always read-only and exposes
                // no properties.
                return new EmptyXmlSchemaObjectTypeDescriptor(schemaObject, parent);
            }
        }


        /// <summary>
        /// Used for schema objects that none of the type tests match. The grid shows no properties
        /// for them.
        /// </summary>
        private class EmptyXmlSchemaObjectTypeDescriptor : XmlSchemaObjectTypeDescriptor<XmlSchemaObject>
        {
            internal EmptyXmlSchemaObjectTypeDescriptor(XmlSchemaObject schemaObject, ICustomTypeDescriptor parent) : base(schemaObject, parent, true) { }
            public override PropertyDescriptorCollection GetProperties()
            {
                return this.GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                // The attribute filter is ignored. The result is always empty.
                return new PropertyDescriptorCollection(new PropertyDescriptor[] { });
            }
        }        
    }
}
