/*
 * Builds a new TextAreaDesignerAdapter for each text area control. Like TextBoxDesignerAdapter,
 * that adapter derives directly from RadTextBoxDesignerAdapter and adds nothing of its own. The
 * designer host is ignored.
 */
using System.Web.UI;
using System.Web.UI.Design.WebControls;
using SelleZo.Sequence.Forms.Design;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class TextAreaDesignerAdapterProvider : FormElementDesignerProvider 
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new TextAreaDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
