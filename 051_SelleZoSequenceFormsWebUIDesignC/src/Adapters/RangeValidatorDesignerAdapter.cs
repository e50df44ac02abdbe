/*
 * Adapts range validators on the validator designer adapter by widening the basic property set.
 * First come the general control properties such as enabled state, tab order, tooltip and
 * visibility. Then come the range settings, the validated control, the message and the colour, all
 * added after the base validator filter has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.Design.Adapters;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
// using Resources = SelleZo.Sequence.Web.UI.Design.Properties.Resources; -- no part declares this class and the file does not use it
using System.Web.UI;
using System.Collections;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class RangeValidatorDesignerAdapter : ValidatorDesignerAdapter
    {
        public RangeValidatorDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {

        }

        /// <summary>
        /// The base filter runs first. The calls then add to the same dictionary, and a later call
        /// for an already marked name is handled by MarkAsBasicUIProperty.
        /// </summary>
        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            // General control properties. TabIndex gets the spaced label "Tab Index", and the
            // others use the name-only overload.
            MarkAsBasicUIProperty("Enabled", properties);
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);

            // Range-specific properties. Multi-word names get spaced labels such as "Maximum
            // Value", while Type and Text are passed by name only.
            MarkAsBasicUIProperty("ControlToValidate", "Control To Validate", properties);
            MarkAsBasicUIProperty("ErrorMessage", "Error Message", properties);
            MarkAsBasicUIProperty("ForeColor", "Fore Color", properties);
            MarkAsBasicUIProperty("MaximumValue", "Maximum Value", properties);
            MarkAsBasicUIProperty("MinimumValue", "Minimum Value", properties);
            MarkAsBasicUIProperty("Type", properties);
            MarkAsBasicUIProperty("Text", properties);
        }


    }
}
