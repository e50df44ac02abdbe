/*
 * Adapts radio button lists on the list-control designer adapter. After the base list filter has
 * run, it adds the text alignment and repeat direction to the basic properties.
 */
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
using System.Collections;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class RadioButtonListDesignerAdapter : System.Web.UI.Design.WebControls.Adapters.ListControlDesignerAdapter
    {
        public RadioButtonListDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }

        /// <summary>
        /// The base list filter runs first, so its marks stay in place. Both added properties use
        /// the three-argument overload with spaced labels, "Text Align" and "Repeat Direction".
        /// </summary>
        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);
            MarkAsBasicUIProperty("TextAlign", "Text Align", properties);
            MarkAsBasicUIProperty("RepeatDirection", "Repeat Direction", properties);
        }
    }
}
