using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Rad.Web.Design.Adapters
{
    /// <summary>
    /// Abstract base for the adapters of the Rad web controls that are not data-bound.
    /// </summary>
    public abstract class RadWebControlDesignerAdapter : WebControlDesignerAdapter
    {
        public RadWebControlDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) : base(control, element, regionAdapter)
        {
        }

        protected override void FilterProperties(IDictionary properties)
        {
            // Base filtering runs before the shared helper works on the same dictionary.
            base.FilterProperties(properties);

            RadControlDesignerAdapterHelper.FilterProperties(properties);
        }
    }
}
