using System.ComponentModel.Design;
using SelleZo.Sequence.Forms.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
// using Resources = SelleZo.Sequence.Web.UI.Design.Properties.Resources; -- no part declares this class and the file does not use it
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    /// <summary>
    /// Creates a TextBoxDesignerAdapter for text box elements. The designer host is ignored by this
    /// provider.
    /// </summary>
    public class TextBoxDesignerAdapterProvider : FormElementDesignerProvider 
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new TextBoxDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
