/*
 * Marks six text box properties as basic UI properties once the base adapter has filtered the
 * dictionary, and gives three of them display labels with spaces.
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Rad.Web;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadTextBoxDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadTextBoxDesignerAdapter(
            Control control,
            IFormElement element,
            DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            // EmptyMessage, ReadOnly and TabIndex use the overload that also takes a display
            // label, while the rest pass only the property name.
            MarkAsBasicUIProperty("EmptyMessage", "Empty Message", properties);
            MarkAsBasicUIProperty("Enabled", properties);
            MarkAsBasicUIProperty("ReadOnly", "Read Only", properties);
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }
}
