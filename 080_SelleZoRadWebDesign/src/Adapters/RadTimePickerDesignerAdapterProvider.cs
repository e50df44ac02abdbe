/*
 * Factory for time picker controls: it ignores the designer host and returns a new
 * RadTimePickerDesignerAdapter over the control, its form element and the parent region adapter.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadTimePickerDesignerAdapterProvider : FormElementDesignerProvider
    {
        public RadTimePickerDesignerAdapterProvider()
        { }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new RadTimePickerDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
