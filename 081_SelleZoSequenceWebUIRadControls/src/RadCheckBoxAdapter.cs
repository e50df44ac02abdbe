/*
 * Binds a checkbox's Checked state to a Boolean entity property or to a named data field, in both
 * directions.
 */
using SelleZo.Rad.Web.UI;

using SelleZo.Sequence.Data.Modeling;

using System;
using System.Collections;

using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Web.UI.RadControls
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public sealed class RadCheckBoxAdapter : BindableControlAdapter<RadCheckBox>
    {
        public RadCheckBoxAdapter(RadCheckBox control) : base(control) {}
        
		/// <summary>
		/// Both null and false clear the checkbox, since only an exact true sets Checked.
		/// Non-Boolean properties are ignored when loading and when saving.
		/// </summary>
		protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            if (property.TypeKind == EntityTypeKind.Boolean)
            {
                base.Control.Checked = base.GetValue<bool?>(property, bindingContext) == true;
            }
        }

        /// <summary>
        /// Unlike the property overload, a null value here leaves Checked as it was.
        /// </summary>
        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            bool? v = base.GetValue<bool?>(dataField, dataType, bindingContext);
            if (v != null)
            {
                base.Control.Checked = v.Value;
            }
        }

        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            if (property.TypeKind == EntityTypeKind.Boolean)
            {
                dictionary[property.Name] = base.Control.Checked;
            }
        }

        /// <summary>
        /// Passes the boolean through conversion to the field's declared type instead of storing it
        /// raw.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            dictionary[dataField] = base.ConvertValueBack(base.Control.Checked, dataType);
        }
    }
}
