/*
 * Factory for editor box controls: it ignores the designer host and returns a
 * RadEditorDesignerAdapter, the same adapter type used for the editor, over the control, form
 * element and region.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadEditorBoxDesignerAdapterProvider : FormElementDesignerProvider
    {
        public RadEditorBoxDesignerAdapterProvider()
        {
        }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new RadEditorDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
