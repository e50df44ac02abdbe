using System.ComponentModel.Design;
using SelleZo.Sequence.Forms.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
// using Resources = SelleZo.Sequence.Web.UI.Design.Properties.Resources; -- no part declares this class and the file does not use it
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    /// <summary>
    /// Builds a TimePickerDesignerAdapter for time picker elements. The designer host parameter is
    /// not used by this provider.
    /// </summary>
    public class TimePickerDesignerAdapterProvider : FormElementDesignerProvider 
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new TimePickerDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
