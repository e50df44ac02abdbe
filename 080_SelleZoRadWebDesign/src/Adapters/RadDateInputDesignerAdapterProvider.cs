/*
 * Factory for date input controls: the designer host is not used, and a new
 * RadDateInputDesignerAdapter is made from the control, form element and parent region adapter.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadDateInputDesignerAdapterProvider : FormElementDesignerProvider
    {
        public RadDateInputDesignerAdapterProvider()
        {
        }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new RadDateInputDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
