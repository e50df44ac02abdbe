/*
 * Applies the base adapter's property filter, then flags Enabled, TabIndex, ToolTip and Visible as
 * basic UI properties for a time picker, the same four as the date picker adapter.
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadTimePickerDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadTimePickerDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) : base(control, element, regionAdapter)
        {
        }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Enabled", properties);
            // Only TabIndex is given a separate display label.
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }
}
