/*
 * Adapts a hyperlink control on top of the general web-control adapter. It adds NavigateUrl and
 * Text to the basic properties once the base filter has made its own choices.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class HyperLinkDesignerAdapter : WebControlDesignerAdapter
    {
        public HyperLinkDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }

        /// <summary>
        /// The base pass runs first, and these calls then add to the same dictionary. NavigateUrl
        /// gets the spaced label "Navigate Url", while Text uses the overload that takes only the
        /// property name.
        /// </summary>
        protected override void FilterBasicProperties(System.Collections.IDictionary properties)
        {
            base.FilterBasicProperties(properties);
            MarkAsBasicUIProperty("NavigateUrl", "Navigate Url", properties);
            MarkAsBasicUIProperty("Text", properties);
        }
    }
}
