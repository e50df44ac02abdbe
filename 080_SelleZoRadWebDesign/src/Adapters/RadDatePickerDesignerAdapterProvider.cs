/*
 * Factory for date picker controls: it ignores the designer host and returns a new
 * RadDatePickerDesignerAdapter over the control, its form element and the parent region adapter.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadDatePickerDesignerAdapterProvider : FormElementDesignerProvider
    {
        public RadDatePickerDesignerAdapterProvider()
        {
        }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new RadDatePickerDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
