/*
 * Adds no behaviour: its constructor passes the control, form element and region adapter unchanged
 * to RadWebControlDesignerAdapter.
 */
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadAjaxManagerProxyDesignerAdapter : RadWebControlDesignerAdapter
    {
        public RadAjaxManagerProxyDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) : base(control, element, regionAdapter)
        {
        }
    }
}
