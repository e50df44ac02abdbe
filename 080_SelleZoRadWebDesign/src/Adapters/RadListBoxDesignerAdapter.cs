/*
 * Adds nothing to RadControlItemContainerDesignerAdpater; the constructor only hands its three
 * arguments to that base.
 */
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadListBoxDesignerAdapter : RadControlItemContainerDesignerAdpater
    {
        public RadListBoxDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) : base(control, element, regionAdapter)
        {
        }
    }
}
