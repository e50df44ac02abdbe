/*
 * Chooses the async upload properties the designer lists as basic: the base Rad web-control filter
 * runs first, then Enabled, TabIndex (captioned "Tab Index"), ToolTip and Visible are marked.
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadAsyncUploadDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadAsyncUploadDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        { }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            // Base runs first, so these marks follow whatever the parent adapter sets up.
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Enabled", properties);
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }
}
