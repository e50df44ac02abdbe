/*
 * Binds a property's formatted value to an Image's ImageUrl and reads the URL back through
 * ConvertValueBack. EnsureReadOnly is overridden with an empty body, so nothing is changed to make
 * the image read-only.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System.Collections;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Data.Modeling;

    internal class ImageAdapter : BindableControlAdapter<Image>
    {
        public ImageAdapter(Image control)
            : base(control)
        {
        }

        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            this.Control.ImageUrl = GetFormattedValue(property, bindingContext);
        }

        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
            // No type check is made here, so every property bound to an image writes an entry.
            dictionary[property.Name] = ConvertValueBack(this.Control.ImageUrl, property);
        }

        protected internal override void EnsureReadOnly()
        {
        }
    }
}
