/*
 * Editor adapter whose two property-filter overrides only call the base, so both the full and
 * basic property sets come out exactly as RadWebControlDesignerAdapter builds them.
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadEditorDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadEditorDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        {
        }

        protected override void FilterProperties(IDictionary properties)
        {
            base.FilterProperties(properties);
        }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);
        }
    }
}
