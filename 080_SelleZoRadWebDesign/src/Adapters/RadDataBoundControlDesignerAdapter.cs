/*
 * Abstract base for data-bound designer adapters: it runs the inherited property filter, then the
 * shared RadControlDesignerAdapterHelper filter, over the same dictionary.
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Rad.Web;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public abstract class RadDataBoundControlDesignerAdapter : DataBoundControlDesignerAdapter
    {
        public RadDataBoundControlDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) : base(control, element, regionAdapter)
        {
        }

        protected override void FilterProperties(IDictionary properties)
        {
            base.FilterProperties(properties);

            // Because this runs after the base filter, the helper works on what the base filter
            // has already produced.
            RadControlDesignerAdapterHelper.FilterProperties(properties);
        }
    }
}
