/*
 * Chooses the button properties the designer lists as basic: after the base Rad web-control
 * filter, it marks CommandArgument, CommandName, Enabled, TabIndex, ToolTip, Text and Visible,
 * giving the multi-word names spaced captions.
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadButtonDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadButtonDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        { }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            // The three-argument form carries a caption, here "Command Argument"; single-word
            // names such as Text are marked without one.
            MarkAsBasicUIProperty("CommandArgument", "Command Argument", properties);
            MarkAsBasicUIProperty("CommandName", "Command Name", properties);
            MarkAsBasicUIProperty("Enabled", properties);
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Text", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }
}
