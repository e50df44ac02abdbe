/*
 * Reuses the date picker adapter unchanged, so a date-time picker gets the same four basic UI
 * properties.
 */
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadDateTimePickerDesignerAdapter : RadDatePickerDesignerAdapter
    {
        public RadDateTimePickerDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) : base(control, element, regionAdapter)
        {
        }
    }
}
