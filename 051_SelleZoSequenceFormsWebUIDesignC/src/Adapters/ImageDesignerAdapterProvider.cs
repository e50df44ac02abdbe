/*
 * Returns a new ImageDesignerAdapter for each image control. The control, element and parent
 * region adapter pass through unchanged, and the designer host goes unused.
 */
using SelleZo.Sequence.Forms.Design;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class ImageDesignerAdapterProvider : FormElementDesignerProvider
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new ImageDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
