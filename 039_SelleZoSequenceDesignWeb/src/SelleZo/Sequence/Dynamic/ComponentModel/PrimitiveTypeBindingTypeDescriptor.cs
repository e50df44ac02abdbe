/*
 * Limits a primitive binding to two properties, Type and Value, each with its own web editor: a
 * type picker for Type and the expression editor for Value. Other default properties are dropped,
 * and Type is always listed before Value.
 */
using System;
using System.ComponentModel;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    sealed class PrimitiveTypeBindingTypeDescriptor : TypeBindingTypeDescriptor<PrimitiveTypeBinding>
    {
        internal PrimitiveTypeBindingTypeDescriptor(IBindingEditor editor, PrimitiveTypeBinding binding, ICustomTypeDescriptor parent)
            : base(editor, binding, parent)
        {
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptor typeDesc = null;
            PropertyDescriptor valueDesc = null;

            foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
            {
                if (descriptor.Name == "Type")
                {
                    typeDesc = new TypeBindingPropertyDescriptor(descriptor, new Attribute[] { new EditorAttribute(typeof(PrimitiveTypeBindingTypeWebUITypeEditor), typeof(IWebUITypeEditor)) });
                }
                else if (descriptor.Name == "Value")
                {
                    // Value refreshes all properties after a change so the grid re-reads the list;
                    // Type carries no such attribute.
                    valueDesc = new TypeBindingPropertyDescriptor(descriptor, new Attribute[] { new EditorAttribute(typeof(TypeBindingExpressionWebUITypeEditor), typeof(IWebUITypeEditor)), RefreshPropertiesAttribute.All });
                }
            }

            return new PropertyDescriptorCollection(new PropertyDescriptor[] { typeDesc, valueDesc });
        }
    }
}
