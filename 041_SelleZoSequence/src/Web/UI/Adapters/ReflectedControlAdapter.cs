/*
 * Binds a control through the single property TypeDescriptor names as its default. Values from the
 * binding context are read by the base class's GetValue and written after conversion. Extraction
 * reads the property back, converts it with ConvertValueBack and stores it in the dictionary under
 * the field or property name.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Web.UI;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Binds any other control through its default property (the one TypeDescriptor reports).
    /// </summary>
    internal class ReflectedControlAdapter : BindableControlAdapter<Control>
    {
        private readonly PropertyDescriptor defaultProperty;

        public ReflectedControlAdapter(Control control)
            : base(control)
        {
            // Looked up once per adapter; every later read and write goes through this descriptor.
            this.defaultProperty = TypeDescriptor.GetDefaultProperty(control);
        }

        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            SetValue(GetValue(property, bindingContext));
        }

        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            SetValue(GetValue(dataField, dataType, bindingContext));
        }

        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            // Association members are skipped, so the dictionary gets no entry for them.
            if (!property.IsAssociation)
            {
                dictionary[property.Name] = ConvertValueBack(this.defaultProperty.GetValue(this.Control), property);
            }
        }

        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            dictionary[dataField] = ConvertValueBack(this.defaultProperty.GetValue(this.Control), dataType);
        }

        /// <summary>
        /// The value is converted to the property's type; one that does not convert leaves the
        /// property as it is.
        /// </summary>
        private void SetValue(object value)
        {
            object converted;
            // A read-only default property is never written, whatever the value.
            if (!this.defaultProperty.IsReadOnly && TypeUtil.TryConvertValue(value, this.defaultProperty.PropertyType, out converted))
            {
                this.defaultProperty.SetValue(this.Control, converted);
            }
        }
    }
}
