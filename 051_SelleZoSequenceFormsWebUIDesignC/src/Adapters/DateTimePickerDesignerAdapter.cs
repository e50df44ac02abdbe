/*
 * Date-time picker adapter that passes its control, form element and region adapter to its base
 * and changes nothing else.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class DateTimePickerDesignerAdapter : Rad.Web.Design.Adapters.RadDateTimePickerDesignerAdapter
    {
        public DateTimePickerDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        {
           
        }
       
    }
}
