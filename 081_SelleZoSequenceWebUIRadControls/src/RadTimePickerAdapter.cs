/*
 * Connects a time picker control to data binding in both directions. The SetValues overloads load
 * a time into the picker from an entity property or a named data field. The ExtractValues
 * overloads write the picker's value back into a dictionary keyed by property name or data field.
 * Both directions accept time and date-time sources, and a date-time source loads only its time of
 * day into the picker. Values written back go through the base adapter's ConvertValueBack.
 */
using System;
using System.Collections;

using SelleZo.Sequence.Data.Modeling;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Web.UI.RadControls
{
    public class RadTimePickerAdapter : BindableControlAdapter<SelleZo.Rad.Web.UI.RadTimePicker>
    {
        public RadTimePickerAdapter(SelleZo.Rad.Web.UI.RadTimePicker control) : base(control) { }

        /// <summary>
        /// Resolves which property supplies the value, reads it as a nullable time, and assigns the
        /// picker only when a value exists, so a null source leaves the previous selection in place
        /// rather than clearing it.
        /// </summary>
        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            TimeSpan? time = null;
            EntityProperty effectiveProperty = null;

            // An association binds through its display member; if that is null, the picker keeps
            // its current selection.
            if (property.IsAssociation)
            {
                if (property.Association.DisplayMember != null)
                    effectiveProperty = property.Association.DisplayMember;
            }
            else
                effectiveProperty = property;

            if (effectiveProperty == null)
                return;

            // Only time and date-time kinds are accepted; any other kind throws before the picker
            // is touched.
            if (effectiveProperty.TypeKind == EntityTypeKind.Time)
                time = GetValue<TimeSpan?>(effectiveProperty, bindingContext);
            else if (effectiveProperty.TypeKind == EntityTypeKind.DateTime)
            {
                DateTime? value = GetValue<DateTime?>(effectiveProperty, bindingContext);

                // A date-time contributes just its time of day, so a value at 14:30 on any date
                // sets 14:30:00 and the date part is dropped.
                if (!value.HasValue)
                    time = null;
                else
                    time = value.Value.TimeOfDay;
            }
            else
            {
                throw new InvalidCastException(string.Format("Cannot convert type '{0}' to nullable System.TimeSpan.", effectiveProperty.ClrType.FullName));
            }

            if (time != null)
                Control.SelectedTime = new TimeSpan(time.Value.Ticks);
        }

        /// <summary>
        /// Unlike the property overload, an empty binding value or a value that is neither TimeSpan
        /// nor DateTime is ignored instead of throwing.
        /// </summary>
        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            var bindingValue = GetBindingValue(dataField, dataType, bindingContext);
            if (bindingValue != null && !bindingValue.IsEmpty)
            {
                var time = bindingValue.Value;
                if (time is TimeSpan)
                {
                    Control.SelectedTime = (TimeSpan)time;
                }
                else if (time is DateTime)
                {
                    Control.SelectedTime = ((DateTime)time).TimeOfDay;
                }
            }
        }

        /// <summary>
        /// Associations are skipped, so no dictionary entry is written for them. Date-time
        /// properties read the control's selected date rather than its selected time.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            if (!property.IsAssociation)
            {
                if (property.TypeKind == EntityTypeKind.Time)
                    dictionary[property.Name] = ConvertValueBack(Control.SelectedTime, property);
                else if (property.TypeKind == EntityTypeKind.DateTime)
                    dictionary[property.Name] = ConvertValueBack(((RadDatePicker)Control).SelectedDate, property);
                else
                    throw new InvalidOperationException(string.Format("Cannot extract time from type '{0}'.", property.ClrType.FullName));
            }
        }

        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            // Unwrapping Nullable<T> lets a TimeSpan? or DateTime? field take the same branch as
            // its plain type. Any other type adds no entry to the dictionary.
            dataType = GetNonNullableType(dataType);

            if (dataType == typeof(TimeSpan))
                dictionary[dataField] = ConvertValueBack(Control.SelectedTime, dataType);
            else if (dataType == typeof(DateTime))
                dictionary[dataField] = ConvertValueBack(((RadDatePicker)Control).SelectedDate, dataType);
        }

        private static Type GetNonNullableType(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                return type.GetGenericArguments()[0];
            
            return type;
        }
    }
}
