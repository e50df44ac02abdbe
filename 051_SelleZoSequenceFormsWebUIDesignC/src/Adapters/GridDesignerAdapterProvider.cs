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
    /// Creates a GridDesignerAdapter for each grid element it is asked for. The designer host
    /// argument is accepted for the override signature but not used.
    /// </summary>
    public class GridDesignerAdapterProvider : FormElementDesignerProvider 
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new GridDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
