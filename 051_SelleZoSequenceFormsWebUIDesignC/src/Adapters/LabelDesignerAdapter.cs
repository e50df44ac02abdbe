using System;
using System.Collections.Generic;
// using SelleZo.Rad.Texts; -- no part declares this namespace and the file uses none of its types
using SelleZo.Rad.Web.Design.Adapters;
using System.Web.UI;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Design;
// using Resources = SelleZo.Sequence.Web.UI.Design.Properties.Resources; -- no part declares this class and the file does not use it
using System.Collections;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class LabelDesignerAdapter : WebControlDesignerAdapter
    {
        public LabelDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }

        /// <summary>
        /// The base filter runs first. These calls then add the label's appearance, state and text
        /// properties to the basic settings. Names given two arguments get a spaced display label.
        /// </summary>
        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("BackColor", "Back Color", properties);
            MarkAsBasicUIProperty("Font", properties);
            MarkAsBasicUIProperty("ForeColor", "Fore Color", properties);
            MarkAsBasicUIProperty("Enabled", properties);
            MarkAsBasicUIProperty("Text", properties);
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
            // MarkDisplayMode is shown under its own property name as its label.
            MarkAsBasicUIProperty("MarkDisplayMode", properties);
        }

    }
}
