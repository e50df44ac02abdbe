/*
 * Adapts image controls on top of the web-control adapter. After the base filter runs, it marks
 * six further properties as basic: the image source, alignment, alternate text, tab order, tooltip
 * and visibility.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class ImageDesignerAdapter : WebControlDesignerAdapter
    {
        public ImageDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }

        /// <summary>
        /// The calls act in order on the same dictionary after the base pass. ImageAlign is marked
        /// under the label "Text Align". AlternateText and TabIndex get spaced labels, and
        /// ImageUrl, ToolTip and Visible use the name-only overload.
        /// </summary>
        protected override void FilterBasicProperties(System.Collections.IDictionary properties)
        {
            base.FilterBasicProperties(properties);
            MarkAsBasicUIProperty("ImageUrl", properties);
            MarkAsBasicUIProperty("ImageAlign", "Text Align", properties);
            MarkAsBasicUIProperty("AlternateText", "Alternate Text", properties);
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }
}
