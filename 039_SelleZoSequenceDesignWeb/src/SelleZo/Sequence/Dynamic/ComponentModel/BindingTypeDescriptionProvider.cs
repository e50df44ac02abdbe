/*
 * Supplies property-grid descriptors for Binding objects, choosing a specialized descriptor from
 * the runtime type of the instance. The provider is built on top of the provider already
 * registered for Binding, so base.GetTypeDescriptor yields the default reflection descriptor. That
 * default descriptor is handed to the chosen descriptor as its parent, which reads the raw
 * properties from it. The optional editor is forwarded to every specialized descriptor except the
 * empty one.
 */
using System;
using System.ComponentModel;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    sealed class BindingTypeDescriptionProvider : TypeDescriptionProvider
    {
        IBindingEditor editor;

        internal BindingTypeDescriptionProvider()
            : this(null)
        {
        }

        /// <summary>
        /// Chaining to the current Binding provider keeps the default descriptor reachable; an
        /// editor of null is accepted and simply forwarded.
        /// </summary>
        internal BindingTypeDescriptionProvider(IBindingEditor editor)
            : base(TypeDescriptor.GetProvider(typeof(Binding)))
        {
            this.editor = editor;
        }

        internal IBindingEditor Editor
        {
            get { return this.editor; }
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            ICustomTypeDescriptor parent = base.GetTypeDescriptor(objectType, instance);

            Binding binding = instance as Binding;
            // Non-Binding instances, including a null instance, get the default descriptor
            // unchanged.
            if (binding == null)
            {
                return parent;
            }

            // The tests run in this order and the first one that matches picks the descriptor.
            if (binding is MethodBinding)
            {
                return new MethodBindingTypeDescriptor(this.editor, parent);
            }
            else if (binding is NamedTypeBinding)
            {
                return new NamedTypeBindingTypeDescriptor(this.editor, (NamedTypeBinding)(binding), parent);
            }
            else if (binding is PrimitiveTypeBinding)
            {
                return new PrimitiveTypeBindingTypeDescriptor(this.editor, (PrimitiveTypeBinding)(binding), parent);
            }
            else if (binding is TypeTypeBinding)
            {
                return new TypeTypeBindingTypeDescriptor(this.editor, (TypeTypeBinding)(binding), parent);
            }
            else if (binding is ListTypeBinding)
            {
                return new ListTypeBindingTypeDescriptor(this.editor, (ListTypeBinding)(binding), parent);
            }

            // Any other Binding subtype lands here and shows no properties at all.
            return new EmptyBindingTypeDescriptor(binding, parent);
        }

        /// <summary>
        /// Descriptor that hides every property by returning an empty collection, whatever
        /// attribute filter is given.
        /// </summary>
        class EmptyBindingTypeDescriptor : BindingTypeDescriptor<Binding>
        {
            internal EmptyBindingTypeDescriptor(Binding binding, ICustomTypeDescriptor parent)
                : base(null, binding, parent)
            {
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return this.GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return new PropertyDescriptorCollection(new PropertyDescriptor[] { });
            }
        }
    }
}
