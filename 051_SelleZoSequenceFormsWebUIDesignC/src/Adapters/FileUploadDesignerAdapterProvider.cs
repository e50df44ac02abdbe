using System.ComponentModel.Design;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
// using Resources = SelleZo.Sequence.Web.UI.Design.Properties.Resources; -- no part declares this class and the file does not use it

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    /// <summary>
    /// Maps file upload form elements to FileUploadDesignerAdapter. The designer host is ignored,
    /// and each call returns a new adapter bound to the given control and parent region.
    /// </summary>
    public class FileUploadDesignerAdapterProvider : FormElementDesignerProvider 
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new FileUploadDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
