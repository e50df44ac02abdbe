/*
 * Factory for list box controls: it ignores the designer host and returns a new
 * RadListBoxDesignerAdapter built from the control, form element and parent region adapter.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadListBoxDesignerAdapterProvider : FormElementDesignerProvider
    {
        public RadListBoxDesignerAdapterProvider()
        {
        }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new RadListBoxDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
