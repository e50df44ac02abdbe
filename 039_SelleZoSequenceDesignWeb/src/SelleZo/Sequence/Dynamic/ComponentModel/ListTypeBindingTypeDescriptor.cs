/*
 * Reshapes the property list of a list binding. It takes the default descriptors, wraps the five
 * it knows with extra attributes, and returns them in a fixed display order. Every wrapped
 * property carries RefreshPropertiesAttribute.All, so changing one makes the grid re-read the
 * whole list. That refresh is how the Length label and the read-only state keep up with the other
 * values.
 */
using System;
using System.ComponentModel;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    sealed class ListTypeBindingTypeDescriptor : TypeBindingTypeDescriptor<ListTypeBinding>
    {
        internal ListTypeBindingTypeDescriptor(IBindingEditor editor, ListTypeBinding binding, ICustomTypeDescriptor parent)
            : base(editor, binding, parent)
        {
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptor autoPopulateDesc = null;
            PropertyDescriptor lengthDesc = null;
            PropertyDescriptor isNullDesc = null;
            PropertyDescriptor dataSourceDesc = null;
            PropertyDescriptor valueDesc = null;
            // Once Value holds an expression, AutoPopulate and Length become read-only; an empty
            // or null Value leaves them editable.
            ReadOnlyAttribute isValueReadOnly = new ReadOnlyAttribute(!String.IsNullOrEmpty(this.Binding.Value));

            foreach (PropertyDescriptor descriptor in base.GetProperties(attributes))
            {
                if (descriptor.Name == "AutoPopulate")
                {
                    autoPopulateDesc = new TypeBindingPropertyDescriptor(descriptor, new Attribute[] { RefreshPropertiesAttribute.All, isValueReadOnly });
                }
                else if (descriptor.Name == "Length")
                {
                    // The label follows AutoPopulate: with AutoPopulate true the Length property
                    // is shown as "MaxLength", otherwise as "Length".
                    string lengthProperty = this.Binding.AutoPopulate ? "MaxLength" : "Length";
                    lengthDesc = new TypeBindingPropertyDescriptor(descriptor, new Attribute[] { new DisplayNameAttribute(lengthProperty), RefreshPropertiesAttribute.All, isValueReadOnly });
                }
                else if (descriptor.Name == "IsNull")
                {
                    isNullDesc = new TypeBindingPropertyDescriptor(descriptor, new Attribute[] { RefreshPropertiesAttribute.All });
                }
                else if (descriptor.Name == "DataSource")
                {
                    // DataSource and Value both open the expression editor.
                    dataSourceDesc = new TypeBindingPropertyDescriptor(descriptor, new Attribute[] { new EditorAttribute(typeof(TypeBindingExpressionWebUITypeEditor), typeof(IWebUITypeEditor)), RefreshPropertiesAttribute.All });
                }
                else if (descriptor.Name == "Value")
                {
                    valueDesc = new TypeBindingPropertyDescriptor(descriptor, new Attribute[] { new EditorAttribute(typeof(TypeBindingExpressionWebUITypeEditor), typeof(IWebUITypeEditor)), RefreshPropertiesAttribute.All });
                }
            }

            // Display order is DataSource, AutoPopulate, Length, Value, IsNull; default properties
            // with any other name are dropped.
            return new PropertyDescriptorCollection(new PropertyDescriptor[] { 
                dataSourceDesc, autoPopulateDesc,
                lengthDesc, valueDesc, isNullDesc });
        }
    }
}
