/*
 * Factory for combo box controls: it ignores the designer host and returns a new
 * RadComboBoxDesignerAdapter built from the control, its form element and the parent region
 * adapter.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadComboBoxDesignerAdapterProvider : FormElementDesignerProvider
    {
        public RadComboBoxDesignerAdapterProvider()
        { }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new RadComboBoxDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
