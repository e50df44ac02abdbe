/*
 * Factory for required-field validator adapters. Each call creates a new
 * RequiredFieldValidatorDesignerAdapter from the control, form element and parent region adapter
 * it is given. The designer host argument is accepted to match the override but is not used.
 */
using SelleZo.Sequence.Forms.Design;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
// using Resources = SelleZo.Sequence.Web.UI.Design.Properties.Resources; -- no part declares this class and the file does not use it
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class RequiredFieldValidatorDesignerAdapterProvider : FormElementDesignerProvider 
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new RequiredFieldValidatorDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
