/*
 * Connects the date input control to the form designer. The provider creates an adapter per
 * control, and that adapter inherits all its design-time behavior unchanged.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class DateInputDesignerAdapter : Rad.Web.Design.Adapters.RadDateInputDesignerAdapter
    {
       public DateInputDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        {
        }
    }

    public class DateInputDesignerAdapterProvider : FormElementDesignerProvider
    {
        public DateInputDesignerAdapterProvider() : base() { }

        /// <summary>
        /// Only the control, element and parent region reach the adapter; the designer host is
        /// ignored.
        /// </summary>
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new DateInputDesignerAdapter(control, element, parentRegionAdapter);
        }
    }

}
