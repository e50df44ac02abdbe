/*
 * Filters the loading panel's designer properties: the base web-control filter runs, then the
 * shared helper hides the embedded-resource, theming and skin properties.
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadAjaxLoadingPanelDesignerAdapter : WebControlDesignerAdapter
    {
        public RadAjaxLoadingPanelDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        { }

        protected override void FilterProperties(IDictionary properties)
        {
            base.FilterProperties(properties);
            // Because this runs after the base call, the helper's hidden copies are the final
            // entries under those keys.
            RadControlDesignerAdapterHelper.FilterProperties(properties);
        }
    }
}
