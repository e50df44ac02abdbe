/*
 * Connects the date picker to the form designer. The adapter inherits all design-time behavior
 * from its base, and the provider creates one for each control.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class DatePickerDesignerAdapter : Rad.Web.Design.Adapters.RadDatePickerDesignerAdapter
    {
        public DatePickerDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        {
            
        }
    }

    public class DatePickerDesignerAdapterProvider : FormElementDesignerProvider
    {
        public DatePickerDesignerAdapterProvider() : base() { }

        /// <summary>
        /// Each call returns a new adapter; the designer host is ignored.
        /// </summary>
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new DatePickerDesignerAdapter(control, element, parentRegionAdapter);
        }
    }

}
