using SelleZo.Rad.Texts;
using SelleZo.Rad.Web.Design.Adapters;
using System.Web.UI;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Design;
using Resources = SelleZo.Sequence.Web.UI.Design.Properties.Resources;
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
