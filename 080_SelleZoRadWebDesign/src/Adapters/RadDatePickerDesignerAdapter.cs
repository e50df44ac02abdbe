/*
 * After the base adapter's own filtering, flags Enabled, TabIndex, ToolTip and Visible as basic UI
 * properties for a date picker; RadDateTimePickerDesignerAdapter inherits this list unchanged.
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadDatePickerDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadDatePickerDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) : base(control, element, regionAdapter)
        {
        }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Enabled", properties);
            // Only TabIndex gets a separate label, "Tab Index"; the others keep their property
            // names.
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }
}
