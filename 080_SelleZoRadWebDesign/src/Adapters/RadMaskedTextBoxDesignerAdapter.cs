/*
 * Chooses the masked text box's basic designer properties: after the base Rad web-control filter
 * it marks EmptyMessage, Enabled, Mask, ReadOnly, TabIndex, ToolTip and Visible, captioning the
 * multi-word names "Empty Message", "Read Only" and "Tab Index".
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadMaskedTextBoxDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadMaskedTextBoxDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        { }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("EmptyMessage", "Empty Message", properties);
            MarkAsBasicUIProperty("Enabled", properties);
            // Mask has a single-word name, so it is marked with no caption.
            MarkAsBasicUIProperty("Mask", properties);
            MarkAsBasicUIProperty("ReadOnly", "Read Only", properties);
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }
}
