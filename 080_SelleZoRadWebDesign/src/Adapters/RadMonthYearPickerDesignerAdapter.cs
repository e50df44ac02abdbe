/*
 * Chooses the month-year picker's basic designer properties: after the base Rad web-control filter
 * it marks Enabled, ReadOnly, TabIndex, ToolTip and Visible, captioning ReadOnly as "Read Only"
 * and TabIndex as "Tab Index".
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadMonthYearPickerDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadMonthYearPickerDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        { }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Enabled", properties);
            MarkAsBasicUIProperty("ReadOnly", "Read Only", properties);
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }
}
