/*
 * Factory the form designer uses for loading-panel controls: it ignores the designer host and
 * returns a new RadAjaxLoadingPanelDesignerAdapter built from the control, its form element and
 * the parent region adapter.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadAjaxLoadingPanelDesignerAdapterProvider : FormElementDesignerProvider
    {
        public RadAjaxLoadingPanelDesignerAdapterProvider()
        { }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new RadAjaxLoadingPanelDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
