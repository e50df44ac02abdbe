/*
 * Chooses the date input's basic designer properties: after the base Rad web-control filter it
 * marks Enabled, TabIndex, ToolTip and Visible.
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadDateInputDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadDateInputDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        { }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Enabled", properties);
            // Unlike TabIndex in the other adapters, this call passes no caption.
            MarkAsBasicUIProperty("TabIndex", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }
}
