/*
 * Binds a numeric text box to an entity property or data field. Non-association properties go
 * through the typed Value as a nullable double. An association property shows its display member's
 * raw value through DbValue and is never written back.
 */
using SelleZo.Rad.Web.UI;

using SelleZo.Sequence.Data.Modeling;

using System;
using System.Collections;

using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Web.UI.RadControls
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class RadNumericTextBoxAdapter : BindableControlAdapter<RadNumericTextBox>
    {
        public RadNumericTextBoxAdapter(RadNumericTextBox control) : base(control) { }

        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            if (property.IsAssociation)
            {
                if (property.Association.DisplayMember != null)
                {
                    // DbValue takes the untyped value, so no nullable-double conversion happens on
                    // this path.
                    base.Control.DbValue = base.GetValue(property.Association.DisplayMember, bindingContext);
                }
            }
            else
            {
                // A null from the data becomes a null Value rather than zero.
                base.Control.Value = base.GetValue<double?>(property, bindingContext);
            }
        }

        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            base.Control.Value = base.GetValue<double?>(dataField, dataType, bindingContext);
        }

        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            // Association properties are display-only here and produce no dictionary entry.
            if (!property.IsAssociation)
            {
                dictionary[property.Name] = base.ConvertValueBack(base.Control.Value, property);
            }
        }

        /// <summary>
        /// Converts the control's nullable double to the declared field type.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            dictionary[dataField] = base.ConvertValueBack(base.Control.Value, dataType);
        }
    }
}
