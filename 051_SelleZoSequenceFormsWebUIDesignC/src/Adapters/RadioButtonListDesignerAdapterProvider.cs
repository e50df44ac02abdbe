/*
 * Returns a fresh RadioButtonListDesignerAdapter per call. It passes the control, element and
 * parent region adapter straight through and does not use the designer host.
 */
using SelleZo.Sequence.Forms.Design;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class RadioButtonListDesignerAdapterProvider : FormElementDesignerProvider
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new RadioButtonListDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
