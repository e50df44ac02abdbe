/*
 * Shows a named binding's properties as those of the type binding it contains. A fresh provider
 * sharing this editor picks the descriptor for the inner type binding. Each property it reports is
 * wrapped so that reads and writes aimed at the named binding are redirected to that inner
 * binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    class NamedTypeBindingTypeDescriptor : BindingTypeDescriptor<NamedTypeBinding>
    {
        internal NamedTypeBindingTypeDescriptor(IBindingEditor editor, NamedTypeBinding binding, ICustomTypeDescriptor parent)
            : base(editor, binding, parent)
        {
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();
            NamedTypeBinding namedBinding = this.Binding;
            TypeBinding typeBinding = namedBinding.TypeBinding;

            BindingTypeDescriptionProvider provider = new BindingTypeDescriptionProvider(this.Editor);
            foreach (PropertyDescriptor pd in provider.GetTypeDescriptor(namedBinding.TypeBinding).GetProperties(attributes))
            {
                descriptors.Add(new NamedTypeBindingPropertyDescriptor(pd));
            }

            return new PropertyDescriptorCollection(descriptors.ToArray());
        }
    }
}
