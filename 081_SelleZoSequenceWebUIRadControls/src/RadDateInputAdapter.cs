/*
 * Moves a date between a date input control and an entity property or data field. On load, an
 * association property shows its display member's value, and a null or default DateTime leaves the
 * control unchanged. On save, association properties are skipped, and a selected date has its kind
 * set to Unspecified before conversion.
 */
using SelleZo.Rad.Web.UI;

using SelleZo.Sequence.Data.Modeling;

using System;
using System.Collections;

using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Web.UI.RadControls
{
  [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class RadDateInputAdapter : BindableControlAdapter<RadDateInput>
	{
        public RadDateInputAdapter(RadDateInput control) : base(control) { }
        
		protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            DateTime? value = null;

            if (property.IsAssociation)
            {
                if (property.Association.DisplayMember != null)
                {
                    value = base.GetValue<DateTime?>(property.Association.DisplayMember, bindingContext);
                }
            }
            else
            {
                value = base.GetValue<DateTime?>(property, bindingContext);
            }

            // The default DateTime counts as no value, so a stored DateTime.MinValue leaves the
            // control showing whatever it already held.
            if (value != null && value.Value != default(DateTime))
            {
                base.Control.SelectedDate = value.Value;
            }
        }

        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            DateTime? value = base.GetValue<DateTime?>(dataField, dataType, bindingContext);
            if (value != null && value.Value != default(DateTime))
            {
                base.Control.SelectedDate = value.Value;
            }
        }

        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            if (!property.IsAssociation)
            {
                DateTime? value = base.Control.SelectedDate;
                if (value != null)
                {
                    // Keeps the clock reading but drops any Local or Utc marker on the control's
                    // value. Example: 10:30 marked Local is passed on as 10:30 Unspecified.
                    value = DateTime.SpecifyKind(value.Value, DateTimeKind.Unspecified);
                }

                dictionary[property.Name] = base.ConvertValueBack(value, property);
            }
        }

        /// <summary>
        /// Field-bound save with the same kind clearing. No date is passed to the conversion as
        /// null.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            DateTime? value = base.Control.SelectedDate;
            if (value != null)
            {
                value = DateTime.SpecifyKind(value.Value, DateTimeKind.Unspecified);
            }
            dictionary[dataField] = base.ConvertValueBack(value, dataType);
        }
	}
}
