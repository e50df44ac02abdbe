/*
 * Wraps a property descriptor of an inner type binding so it can be shown on a named binding.
 * Every value operation first swaps the component for the type binding that the named binding
 * holds, then delegates to the wrapped descriptor. Metadata such as property type and read-only
 * state comes straight from the wrapped descriptor.
 */
using System;
using System.ComponentModel;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    sealed class NamedTypeBindingPropertyDescriptor : PropertyDescriptor
    {
        PropertyDescriptor owner;

        internal NamedTypeBindingPropertyDescriptor(PropertyDescriptor owner)
            : base(owner)
        {
            this.owner = owner;
        }

        public override bool DesignTimeOnly
        {
            get { return this.owner.DesignTimeOnly; }
        }

        public override bool IsReadOnly
        {
            get { return this.owner.IsReadOnly; }
        }

        public override Type ComponentType
        {
            get { return this.owner.ComponentType; }
        }

        public override Type PropertyType
        {
            get { return this.owner.PropertyType; }
        }

        public override object GetValue(object component)
        {
            // For a NamedTypeBinding whose TypeBinding is T, the value is read from T, not from
            // the named binding.
            return this.owner.GetValue(this.GetTypeBinding(component));
        }

        public override bool CanResetValue(object component)
        {
            return this.owner.CanResetValue(this.GetTypeBinding(component));
        }

        public override void ResetValue(object component)
        {
            this.owner.ResetValue(this.GetTypeBinding(component));
        }

        public override void SetValue(object component, object value)
        {
            this.owner.SetValue(this.GetTypeBinding(component), value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return this.owner.ShouldSerializeValue(this.GetTypeBinding(component));
        }

        /// <summary>
        /// Accepts either the named binding or its descriptor and returns the inner type binding;
        /// any other component yields null, which is then passed on as the component.
        /// </summary>
        private TypeBinding GetTypeBinding(object component)
        {
            if (component is NamedTypeBinding)
            {
                return ((NamedTypeBinding)component).TypeBinding;
            }
            else if (component is NamedTypeBindingTypeDescriptor)
            {
                return ((NamedTypeBindingTypeDescriptor)component).Binding.TypeBinding;
            }
            return null;
        }
    }
}
