/*
 * Wraps an existing property descriptor to attach extra attributes, delegating every value
 * operation to it unchanged. Read-only state is the exception: a ReadOnlyAttribute among the
 * merged attributes decides it. A descriptor built with ReadOnlyAttribute(true) therefore locks a
 * property that is writable underneath.
 */
using System;
using System.ComponentModel;
using System.Linq;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    class TypeBindingPropertyDescriptor : PropertyDescriptor
    {
        PropertyDescriptor owner;

        internal TypeBindingPropertyDescriptor(PropertyDescriptor owner)
            : this(owner, new Attribute[0])
        {
            this.owner = owner;
        }

        /// <summary>
        /// The base constructor merges the given attributes with those of the wrapped descriptor, a
        /// new attribute replacing one of the same type; this is how display names and editors get
        /// overridden.
        /// </summary>
        internal TypeBindingPropertyDescriptor(PropertyDescriptor owner, Attribute[] attributes)
            : base(owner, attributes)
        {
            this.owner = owner;
        }

        public override bool DesignTimeOnly
        {
            get { return this.owner.DesignTimeOnly; }
        }

        public override bool IsReadOnly
        {
            get
            {
                // Only a ReadOnlyAttribute actually present in the collection counts; when there
                // is none, the wrapped descriptor's own answer is used.
                var isReadOnlyAttribute = this.Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
                if (isReadOnlyAttribute != null)
                {
                    return isReadOnlyAttribute.IsReadOnly;
                }

                return this.owner.IsReadOnly;
            }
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
            return this.owner.GetValue(component);
        }

        public override bool CanResetValue(object component)
        {
            return this.owner.CanResetValue(component);
        }

        public override void ResetValue(object component)
        {
            this.owner.ResetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            this.owner.SetValue(component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return this.owner.ShouldSerializeValue(component);
        }
    }
}
