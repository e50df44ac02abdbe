/*
 * Factory for range validator adapters. On each call it builds a new RangeValidatorDesignerAdapter
 * from the given control, form element and parent region adapter. The designer host parameter is
 * part of the override's signature but is not used here.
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
    public class RangeValidatorDesignerAdapterProvider : FormElementDesignerProvider
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new RangeValidatorDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
