/*
 * Maps a validator control to a ValidatorDesignerAdapter built from the control, its form element
 * and the parent region adapter. The designer host is not used.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;

namespace SelleZo.Sequence.Forms.Design.Adapters
{
    public sealed class ValidatorDesignerAdapterProvider : FormElementDesignerProvider
    {
        public ValidatorDesignerAdapterProvider() : base() { }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new ValidatorDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
