// using SelleZo.Rad.Texts; -- no part declares this namespace and the file uses none of its types
using SelleZo.Rad.Web.Design.Adapters;
using System.Web.UI;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Design;
// using Resources = SelleZo.Sequence.Web.UI.Design.Properties.Resources; -- no part declares this class and the file does not use it
using SelleZo.Sequence.Forms.Design.Adapters;
using System.Web.UI.Design.WebControls;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    /// <summary>
    /// Creates the designer adapter for date-time picker elements. The designer host argument is
    /// not used; only the control, the element and the parent region adapter are passed on.
    /// </summary>
    public class DateTimePickerDesignerAdapterProvider : FormElementDesignerProvider
    {
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new DateTimePickerDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
