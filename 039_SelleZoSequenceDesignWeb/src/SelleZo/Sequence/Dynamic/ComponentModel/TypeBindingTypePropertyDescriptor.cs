/*
 * Property descriptor for a type property that turns strings coming from the web editor into Type
 * values before storing them. A non-empty string is resolved through the component's reflector,
 * and an empty one stores null. Any non-string value is stored as given.
 */
using System;
using System.ComponentModel;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    sealed class TypeBindingTypePropertyDescriptor : TypeBindingPropertyDescriptor
    {
        PropertyDescriptor owner;
        IBindingEditor editor;

        internal TypeBindingTypePropertyDescriptor(PropertyDescriptor owner, IBindingEditor editor)
            : this(owner, new Attribute[0], editor)
        {
            this.owner = owner;
        }

        internal TypeBindingTypePropertyDescriptor(PropertyDescriptor owner, Attribute[] attributes, IBindingEditor editor)
            : base(owner, attributes)
        {
            this.owner = owner;
            this.editor = editor;
        }

        public override void SetValue(object component, object value)
        {
            if (value is String)
            {
                string valueStr = (string)value;
                if (!String.IsNullOrEmpty(valueStr))
                {
                    TypeTypeBinding typeBinding = (TypeTypeBinding)component;
                    // The object type's assembly-qualified name maps straight to typeof(Object)
                    // without asking the reflector; any other name is resolved by it, and the
                    // component must be a TypeTypeBinding here.
                    Type type = valueStr == typeof(Object).AssemblyQualifiedName ? typeof(Object) : typeBinding.Reflector.GetType(valueStr);
                    this.owner.SetValue(component, type);
                    return;
                }
                this.owner.SetValue(component, null);
                return;
            }
            this.owner.SetValue(component, value);
        }
    }
}
