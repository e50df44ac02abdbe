/*
 * Extends the base designer adapter so that, when properties are filtered, a fixed set of check
 * box properties is flagged as basic UI properties on top of whatever the base filter marks.
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Rad.Web;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadCheckBoxDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadCheckBoxDesignerAdapter(
            Control control,
            IFormElement element,
            DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            // The base filter runs first, so its marks are applied before these.
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Checked", properties);
            MarkAsBasicUIProperty("Enabled", properties);
            MarkAsBasicUIProperty("Text", properties);
            // This three-argument overload also passes a display label, here the property name
            // with a space inserted.
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }
}
