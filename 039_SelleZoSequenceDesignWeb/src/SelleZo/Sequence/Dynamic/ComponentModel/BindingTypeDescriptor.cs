/*
 * Shared base for binding descriptors: it wraps the default descriptor of a binding, keeps the
 * typed binding and the optional editor for subclasses, and routes the parameterless GetProperties
 * to the filtered overload, so subclasses only need to override that one.
 */
using System;
using System.ComponentModel;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    abstract class BindingTypeDescriptor<T> : CustomTypeDescriptor
        where T : Binding
    {
        T binding;
        IBindingEditor editor;
        ICustomTypeDescriptor parent;

        internal BindingTypeDescriptor(IBindingEditor editor, T binding, ICustomTypeDescriptor parent)
            : base(parent)
        {
            this.binding = binding;
            this.editor = editor;
            this.parent = parent;
        }

        public T Binding
        {
            get { return this.binding; }
        }

        internal IBindingEditor Editor
        {
            get { return this.editor; }
        }

        protected ICustomTypeDescriptor Parent
        {
            get { return this.parent; }
        }

        /// <summary>
        /// Passing null means no attribute filter is applied.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            return this.GetProperties(null);
        }
    }
}
