namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System;
    using System.Collections;
    using System.Web.UI;
    using SelleZo.Sequence.Data.Modeling;

    /// <summary>
    /// Binds the text of a text control: the formatted value is shown, and the text is converted
    /// back to the member's type when values are extracted.
    /// </summary>
    internal class TextControlAdapter : BindableControlAdapter<ITextControl>
    {
        public TextControlAdapter(ITextControl control)
            : base(control)
        {
        }

        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            this.Control.Text = GetFormattedValue(property, bindingContext);
        }

        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            this.Control.Text = GetFormattedValue(dataField, dataType, bindingContext);
        }

        /// <summary>
        /// An association shows its display text only, so nothing is extracted for it.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            if (!property.IsAssociation)
            {
                dictionary[property.Name] = ConvertValueBack(this.Control.Text, property);
            }
        }

        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            dictionary[dataField] = ConvertValueBack(this.Control.Text, dataType);
        }
    }
}
