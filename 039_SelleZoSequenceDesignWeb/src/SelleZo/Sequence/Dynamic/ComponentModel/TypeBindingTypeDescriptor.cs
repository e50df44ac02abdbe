/*
 * Intermediate base that narrows the binding descriptors to type bindings and adds no behaviour of
 * its own.
 */
using System.ComponentModel;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    abstract class TypeBindingTypeDescriptor<T> : BindingTypeDescriptor<T>
        where T : TypeBinding
    {
        internal TypeBindingTypeDescriptor(IBindingEditor editor, T binding, ICustomTypeDescriptor parent)
            : base(editor, binding, parent)
        {
        }
    }
}
