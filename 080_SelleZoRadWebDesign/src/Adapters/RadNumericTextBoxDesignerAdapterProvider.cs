/*
 * Internal factory, visible only inside its assembly, that ignores the designer host and returns a
 * new RadNumericTextBoxDesignerAdapter over the control, form element and parent region adapter.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    internal class RadNumericTextBoxDesignerAdapterProvider : FormElementDesignerProvider
    {
        public RadNumericTextBoxDesignerAdapterProvider()
        { }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new RadNumericTextBoxDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
