namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using System.ComponentModel;
    using System.Xml.Schema;
    using SelleZo.Sequence;
    using SelleZo.Sequence.Design;
    using SelleZo.Sequence.Design.Web.Xml;
    using SelleZo.Sequence.Design.Web.Xml.Descriptors;
    using SelleZo.Sequence.Xml;

    /// <summary>
    /// A custom <see cref="ICustomTypeDescriptor" /> for PropertyGrid
    /// display of <see cref="XmlSchemaObject" /> instances.
    /// </summary>
    /// <typeparam name="T">The type of <see cref="XmlSchemaObject" />.</typeparam>
    internal abstract class XmlSchemaObjectTypeDescriptor<T> : CustomTypeDescriptor where T : XmlSchemaObject
    {
        /// <summary>
        /// Fixed at construction. Subclasses turn it into a ReadOnlyAttribute each time properties
        /// are requested.
        /// </summary>
        private bool isReadOnly;
        private T schemaObject;
        /// <summary>
        /// This is the default descriptor of the schema object. Subclasses read the raw property
        /// list through base.GetProperties and keep only what they want.
        /// </summary>
        private ICustomTypeDescriptor parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlSchemaObjectTypeDescriptor{T}" />
        /// class with the specified <see cref="XmlSchemaObject"/> instances.
        /// </summary>
        /// <param name="schemaObject">The described schema object.</param>
        /// <param name="parent">The parent type descriptor.</param>
        /// <param name="isReadOnly">Whether the properties are read-only.</param>
        internal XmlSchemaObjectTypeDescriptor(T schemaObject, ICustomTypeDescriptor parent, bool isReadOnly) : base(parent)
        {
            this.schemaObject = schemaObject;
            // Stored as well as passed to the base constructor, so that subclasses can reach it
            // through Parent.
            this.parent = parent;
            this.isReadOnly = isReadOnly;
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="XmlSchemaObject"/> instance is readonly/locked for the current user,.
        /// </summary>
        protected bool IsReadOnly
        {
            get { return this.isReadOnly; }
        }

        ///<summary>
        ///Gets the <see cref="XmlSchemaObject"/> instance.
        ///</summary>
        protected T SchemaObject
        {
            get { return this.schemaObject; }
        }

        ///<summary>
        ///Gets the object's parent <see cref="ICustomTypeDescriptor"/> instance.
        ///</summary>
        protected ICustomTypeDescriptor Parent
        {
            get { return this.parent; }
        }

        /// <summary>Returns a collection of property descriptors for the object represented by this type descriptor without an attribute filter.</summary>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> with the properties of the object.
        /// </returns>
        public override PropertyDescriptorCollection GetProperties()
        {
            // Routes the unfiltered call through the filtered overload, so each subclass only has
            // to override GetProperties(Attribute[]).
            return this.GetProperties(null);
        }
    }
}
