/*
 * Binds a rating control in both directions through its untyped DbValue, so the value is set as
 * fetched and left to the shared conversion on the way back. Association properties get no special
 * handling and are read and written under the property's own name.
 */
using SelleZo.Rad.Web.UI;

using SelleZo.Sequence.Data.Modeling;

using System;
using System.Collections;

using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Web.UI.RadControls
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public sealed class RadRatingAdapter : BindableControlAdapter<RadRating>
    {
        public RadRatingAdapter(RadRating control) : base(control) { }

        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            base.Control.DbValue = base.GetValue(property, bindingContext);
        }

        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            base.Control.DbValue = base.GetValue(dataField, dataType, bindingContext);
        }

        /// <summary>
        /// An entry is always written, a null rating included, converted against the property.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            dictionary[property.Name] = base.ConvertValueBack(base.Control.DbValue, property);
        }

        /// <summary>
        /// Converts DbValue to the declared field type.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            dictionary[dataField] = base.ConvertValueBack(base.Control.DbValue, dataType);
        }
    }
}
