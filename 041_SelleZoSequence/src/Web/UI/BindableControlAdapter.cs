namespace SelleZo.Sequence.Web.UI {
    using System;
    using System.Collections;
    using System.Globalization;
    using SelleZo.Sequence;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Utility;
    using HttpUtility = System.Web.HttpUtility;
    using WebControl = System.Web.UI.WebControls.WebControl;

    /// <summary>Represents the base class of adapters that bind values to and from web controls.</summary>
    ///
    public abstract class BindableControlAdapter {
        /// <summary>
        /// The binding expression is set after construction through SetBindingExpression, so
        /// Binding and every member that reads it fail until that call has been made.
        /// </summary>
        private ControlBindingExpression bindingExpression;
        private System.Web.UI.Control control;
                               
        /// <summary>Initializes a new instance of the BindableControlAdapter base class.</summary>
        /// <param name="control">The <see cref="System.Web.UI.Control"/> to initialize the new instance with.</param>
        ///
        protected BindableControlAdapter(System.Web.UI.Control control) {
            // A null control is rejected here, but the generic subclass passes its control through
            // an "as" cast, so a control that is not a System.Web.UI.Control also ends up here as
            // null.
            Guard.ArgumentNotNull("control", control);
            
            this.control = control;
        }

        internal System.Web.UI.Control ControlInternal {
            get { 
                return this.control;
            }
        }

        /// <summary>Gets the <see cref="SelleZo.Sequence.Web.UI.ControlBinding"/> of the adapter.</summary>
        /// <value>A <see cref="SelleZo.Sequence.Web.UI.ControlBinding"/> that represents
        /// the binding of the adapter.</value>
        ///
        protected ControlBinding Binding {
            get {
                // Throws a NullReferenceException if SetBindingExpression has not been called yet,
                // or was called with null.
                return this.bindingExpression.ControlBinding;
            }
        }

        internal void SetBindingExpression(ControlBindingExpression bindingExpression) {
            this.bindingExpression = bindingExpression;
        }

        /// <summary>Makes the control read only</summary>
        /// <remarks>In derived classes make sure to call the base class implementation in the overriden method</remarks>
        protected internal virtual void EnsureReadOnly() {
            // each adapter should override this method and implement the proper functionality;
            var webControl = this.control as WebControl;
            // Only WebControl instances are disabled here; other controls are left editable unless
            // a derived adapter handles them.
            if (webControl != null) {
                webControl.Enabled = false;
            }
        }

        /// <summary>Sets the value of the control from the specified property.</summary>
        /// <param name="property">The <see cref="SelleZo.Sequence.Data.Modeling.EntityProperty"/> to set the value from.</param>
        /// <param name="bindingContext">The context being bound to.</param>
        ///
        protected internal abstract void SetValues(EntityProperty property, BindingContext bindingContext);

        /// <summary>Extracts the value from the control into the dictionary for the specified property.</summary>
        /// <param name="dictionary">The dictionary to put the value into.</param>
        /// <param name="property">The <see cref="SelleZo.Sequence.Data.Modeling.EntityProperty"/> to extract the value for.</param>
        /// <param name="bindingContext">The context being bound to.</param>
        ///
        protected internal abstract void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext);

        /// <summary>Sets the value of the control.</summary>
        /// <param name="dataField">The name of the data field to set values from.</param>
        /// <param name="dataType">The <see cref="System.Type"/> of object the data field should be converted to.</param>
        /// <param name="bindingContext">A <see cref="System.Object"/> that represents
        /// the container being bound to.</param>
        ///
        /// <remarks>Override this method to provide a custom implementation for setting the value of the control.</remarks>
        ///
        protected internal virtual void SetValues(string dataField, Type dataType, BindingContext bindingContext) {
        }

        /// <summary>Extracts the value from the control and puts it in the dictionary.</summary>
        /// <param name="dictionary">An <see cref="System.Collections.IDictionary"/> that represents the 
        /// dictionary object to put the value into.</param>
        /// <param name="dataField">The name of the data field to set the value to.</param>
        /// <param name="dataType">The <see cref="System.Type"/> of object the data field should be converted to.</param>
        /// <param name="bindingContext">A <see cref="System.Object"/> that represents
        /// the container being bound to.</param>
        ///
        /// <remarks>Override this method to provide a custom implementation for extracting the value from the control.</remarks>
        ///
        protected internal virtual void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext) {
        }

        /// <summary>Gets the value from the Field object.</summary>
        /// <param name="property">The <see cref="EntityProperty"/> has object to retrieve the value from.</param>
        /// <param name="bindingContext">A <see cref="System.Object"/> that represents
        /// the container being bound to.</param>
        /// <returns>The value of the specified property object.</returns>
        ///
        protected BindingValue GetBindingValue(EntityProperty property, BindingContext bindingContext) {
            Guard.ArgumentNotNull("property", property);
            Guard.ArgumentNotNull("bindingContext", bindingContext);            
            return BindingManager.GetBindingValue(this.control, property, this.Binding.DefaultValue, bindingContext);
        }

        protected BindingValue GetBindingValue(string dataField, Type dataType, BindingContext bindingContext) {
            Guard.ArgumentNotNull("dataField", dataField);
            Guard.ArgumentNotNull("bindingContext", bindingContext);
            return BindingManager.GetBindingValue(this.control, dataField, dataType, this.Binding.DefaultValue, bindingContext);
        }

        /// <summary>Gets the value form the field object.</summary>
        /// <param name="property">The <see cref="SelleZo.Sequence.Data.Modeling.EntityProperty"/> has object to retrieve the value from.</param>
        /// <param name="bindingContext">A <see cref="System.Object"/> that represents the container being bound to.</param>
        /// <returns>The value of the specified field object.</returns>
        ///
        protected object GetValue(EntityProperty property, BindingContext bindingContext) {
            return GetBindingValue(property, bindingContext).Value;
        }

        protected object GetValue(string dataField, BindingContext bindingContext) {
            return GetBindingValue(dataField, typeof(object), bindingContext).Value;
        }

        protected object GetValue(string dataField, Type dataType, BindingContext bindingContext) {
            return GetBindingValue(dataField, dataType, bindingContext).Value;
        }

        /// <summary>Gets a value of specified type from the data field object.</summary>
        /// <param name="property">The <see cref="SelleZo.Sequence.Data.Modeling.EntityProperty" /> object to retrieve the value from.</param>
        /// <param name="bindingContext">A <see cref="System.Object"/> that represents
        /// the container being bound to</param>
        /// <returns>The value of the specified data field object.</returns>
        ///
        protected T GetValue<T>(EntityProperty property, BindingContext bindingContext) {
            object value = this.GetValue(property, bindingContext);
            // On failure the exception reports the property's CLR type, not T, even though the
            // conversion that failed was to T.
            if (!TypeUtil.TryConvertValue(value, typeof(T), out value)) {
                throw ThrowUtilEx.WebBindableControlAdapterCouldNotConvertDataFieldValueToType(value, property.Name, property.ClrType);
            }

            // Encoding happens after conversion and only when T is string, so values read as
            // object or any other type are never HTML encoded.
            if (this.Binding.HtmlEncode && typeof(T) == typeof(string)) {
                value = HtmlEncode((string)value);
            }
            
            return (T)value;
        }

        protected T GetValue<T>(string dataField, Type dataType, BindingContext bindingContext) {
            object value = this.GetValue(dataField, dataType, bindingContext);
            if (!TypeUtil.TryConvertValue(value, typeof(T), out value)) {
                throw ThrowUtilEx.WebBindableControlAdapterCouldNotConvertDataFieldValueToType(value, dataField, typeof(T));
            }

            if (this.Binding.HtmlEncode && typeof(T) == typeof(string)) {
                value = HtmlEncode((string)value);
            }

            return (T)value;
        }

        /// <summary>Gets the formatted value of the specified <see cref="SelleZo.Sequence.Data.Modeling.EntityProperty" /> object.</summary>
        /// <param name="property">The <see cref="SelleZo.Sequence.Data.Modeling.EntityProperty" /> object to retrieve the value from.
        /// The value is formatted based on the settings of the <see cref="SelleZo.Sequence.Web.UI.BindableControlAdapter.Binding" /> object.</param>
        /// <param name="bindingContext">A <see cref="System.Object"/> that represents
        /// the container being bound to.</param>
        /// <returns>The formatted value of the specified field object.</returns>
        ///
        protected string GetFormattedValue(EntityProperty property, BindingContext bindingContext) {
            return this.GetFormattedValue(property, bindingContext, null);
        }

        /// <summary>Gets the formatted value of the specified <see cref="SelleZo.Sequence.Data.Modeling.EntityProperty" /> object.</summary>
        /// <param name="property">The <see cref="SelleZo.Sequence.Data.Modeling.EntityProperty" /> object to retrieve the value from.
        /// The value is formatted based on the settings of the <see cref="SelleZo.Sequence.Web.UI.BindableControlAdapter.Binding" /> object.</param>
        /// <param name="bindingContext">A <see cref="System.Object"/> that represents
        /// the container being bound to.</param>
        /// <param name="culture">The culture to be used when formatting the value.</param>
        /// <returns>The formatted value of the specified property object.</returns>
        ///
        protected string GetFormattedValue(EntityProperty property, BindingContext bindingContext, CultureInfo culture) {
            object value = null;
            // For an association, the display member is formatted instead of the key; if no
            // display member is configured, null is formatted.
            if (property.IsAssociation) {
                if (property.Association.DisplayMember != null) {
                    value = this.GetValue(property.Association.DisplayMember, bindingContext);
                }
            }
            else {
                value = this.GetValue(property, bindingContext);
            }
            return this.FormatValue(value, culture);
        }

        protected string GetFormattedValue(string dataField, Type dataType, BindingContext bindingContext) {
            return this.GetFormattedValue(dataField, dataType, bindingContext, null);
        }

        protected string GetFormattedValue(string dataField, Type dataType, BindingContext bindingContext, CultureInfo culture) {
            return this.FormatValue(this.GetValue(dataField, dataType, bindingContext), culture);
        }

        /// <summary>Converts the specified object back to another type required in the data fields or variables.</summary>
        /// <param name="value">The <see cref="System.Object" /> that represents the object to convert.</param>
        /// <param name="property">An <see cref="SelleZo.Sequence.Data.Modeling.EntityProperty" /> object that represents
        /// the type of data field or variable to convert the object to.</param>
        /// <returns>The converted object.</returns>
        ///
        protected object ConvertValueBack(object value, EntityProperty property) {
            return this.ConvertValueBack(value, property, null);
        }

        /// <summary>Converts the specified object back to another type required in the data fields or variables.</summary>
        /// <param name="value">The <see cref="System.Object" /> that represents the object to convert.</param>
        /// <param name="property">An <see cref="SelleZo.Sequence.Data.Modeling.EntityProperty" /> object that represents
        /// the type of data field or variable to convert the object to.</param>
        /// <param name="culture">The culture to be used when converting the value back.</param>
        /// <returns>The converted object.</returns>
        ///
        protected object ConvertValueBack(object value, EntityProperty property, CultureInfo culture) {
            Guard.ArgumentNotNull("property", property);
            return this.ConvertValueBack(value, property.Name, property.ClrType, culture);
        }

        protected object ConvertValueBack(object value, Type dataType) {
            return this.ConvertValueBack(value, dataType, null);
        }

        protected object ConvertValueBack(object value, Type dataType, CultureInfo culture) {
            return this.ConvertValueBack(value, null, dataType, culture);
        }

        private object ConvertValueBack(object value, string dataField, Type dataType, CultureInfo culture) {
            object result = null;
            // A culture passed by the caller wins over the binding's culture, and the binding's
            // culture may itself be null.
            if (culture == null) {
                culture = this.Binding.Culture;
            }
            // An empty string means "no value" for any non-string target, so it becomes the type's
            // default instead of failing to convert. For example, "" bound to int gives 0, and ""
            // bound to int? gives null.
            if (dataType != typeof(string) && (value is string) && ((string)value) == string.Empty) {
                value = null;
            }
            // A null value skips conversion entirely and falls through to the default value below.
            if (value != null && !TypeUtil.TryConvertValue(value, dataType, culture, out result)) {
                throw ThrowUtilEx.WebBindableControlAdapterCouldNotConvertValueToDataFieldType(value, dataField, dataType);
            }
            // This also replaces a successful conversion whose result is null with the target
            // type's default.
            if (result == null) {
                result = TypeUtil.GetDefaultValue(dataType);
            }
            // This check must come last. The default-value step above turns "" into the string
            // type's default, and this step then overrides that when empty strings should be
            // stored as null.
            if (this.Binding.ConvertEmptyStringToNull && dataType == typeof(string) && ((string)value) == string.Empty) {
                result = null;
            }
            return result;
        }

        private string FormatValue(object value, CultureInfo culture) {
            return BindingManager.FormatValue(value, this.Binding, culture);
        }

        // Private Static Methods

        private static string HtmlEncode(string value) {
            return HttpUtility.HtmlEncode(value);
        }
    }
}
