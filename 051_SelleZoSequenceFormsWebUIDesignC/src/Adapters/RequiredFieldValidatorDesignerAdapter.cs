/*
 * Adapts required-field validators on the validator designer adapter. It marks the same general
 * and message properties as the range validator adapter but has no range values or type.
 * Everything is added after the base validator filter has run.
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
    public class RequiredFieldValidatorDesignerAdapter : ValidatorDesignerAdapter
    {
        public RequiredFieldValidatorDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {

        }

        /// <summary>
        /// The base filter runs first, and then these calls add to the same properties dictionary
        /// in order.
        /// </summary>
        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            // General control properties. Only TabIndex gets a spaced label.
            MarkAsBasicUIProperty("Enabled", properties);
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);

            // Validator properties. Text is passed with the explicit label "Text", which matches
            // its name, while the other multi-word names get spaced labels.
            MarkAsBasicUIProperty("ControlToValidate", "Control To Validate", properties);
            MarkAsBasicUIProperty("ErrorMessage", "Error Message", properties);
            MarkAsBasicUIProperty("ForeColor", "Fore Color", properties);
            MarkAsBasicUIProperty("Text", "Text", properties);
        }


    }
}
