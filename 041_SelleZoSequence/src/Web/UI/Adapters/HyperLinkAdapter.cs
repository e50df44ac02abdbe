/*
 * Binds a HyperLink. A Url-typed property feeds NavigateUrl, and also the text when none is set;
 * any other property feeds Text. Extraction reads back whichever of the two was fed and skips
 * association properties.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System;
    using System.Collections;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Data.Modeling;

    internal class HyperLinkAdapter : BindableControlAdapter<HyperLink>
    {
        public HyperLinkAdapter(HyperLink control)
            : base(control)
        {
        }

        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            if (property.TypeKind == EntityTypeKind.Url)
            {
                // The URL becomes the visible text only when Text is empty, so text set in markup
                // is kept.
                this.Control.NavigateUrl = GetFormattedValue(property, bindingContext);
                if (string.IsNullOrEmpty(this.Control.Text))
                {
                    this.Control.Text = this.Control.NavigateUrl;
                }
            }
            else
            {
                this.Control.Text = GetFormattedValue(property, bindingContext);
                if (string.IsNullOrEmpty(this.Control.NavigateUrl))
                {
                    // Turns a null NavigateUrl into an empty string; an existing URL is left as it
                    // was.
                    this.Control.NavigateUrl = string.Empty;
                }
            }
        }

        protected internal override void SetValues(string dataField, Type dataType, BindingContext bindingContext)
        {
            // The data-field overload always binds to Text, whatever the type.
            this.Control.Text = GetFormattedValue(dataField, dataType, bindingContext);
        }

        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            // Association properties add no dictionary entry.
            if (!property.IsAssociation)
            {
                if (property.TypeKind == EntityTypeKind.Url)
                {
                    dictionary[property.Name] = ConvertValueBack(this.Control.NavigateUrl, property);
                }
                else
                {
                    dictionary[property.Name] = ConvertValueBack(this.Control.Text, property);
                }
            }
        }

        /// <summary>
        /// Reads Text back through ConvertValueBack, matching the data-field SetValues, which binds
        /// only Text.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, string dataField, Type dataType, BindingContext bindingContext)
        {
            dictionary[dataField] = ConvertValueBack(this.Control.Text, dataType);
        }
    }
}
