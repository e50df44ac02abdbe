/*
 * Creates a new ListBoxDesignerAdapter for each list box control. The control, element and parent
 * region adapter are forwarded unchanged, and the designer host is not consulted.
 */
using System.ComponentModel.Design;
using SelleZo.Sequence.Forms.Design;
using System.Web.UI;
using System.Web.UI.Design;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class ListBoxDesignerAdapterProvider : FormElementDesignerProvider 
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new ListBoxDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
