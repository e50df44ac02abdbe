/*
 * Builds a new LabelDesignerAdapter for each label control. It forwards the control, element and
 * parent region adapter and ignores the designer host argument.
 */
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
using System.ComponentModel.Design;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class LabelDesignerAdapterProvider : FormElementDesignerProvider 
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new LabelDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
