/*
 * Maps a wizard control to a WizardDesignerAdapter, so wizard elements get the trimmed smart tag
 * that keeps only step selection. The designer host argument is not used.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;

namespace SelleZo.Sequence.Forms.Design.Adapters
{
    public sealed class WizardDesignerAdapterProvider : FormElementDesignerProvider
    {
        public WizardDesignerAdapterProvider() : base() { }


        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new WizardDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
