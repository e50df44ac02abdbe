/*
 * After base filtering, marks the same four properties as the date and time picker adapters
 * (Enabled, TabIndex, ToolTip and Visible) as basic UI properties for an upload control.
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Rad.Web;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadUploadDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadUploadDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) : base(control, element, regionAdapter)
        {
        }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            // With the base call first, whatever the inherited filter marks is still applied.
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Enabled", properties);
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }
}
