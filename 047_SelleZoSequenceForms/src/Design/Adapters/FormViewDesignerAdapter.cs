/*
 * Designer adapter for form view controls that reuses the data-bound control adapter's smart tag
 * and property filtering unchanged.
 */
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.Forms.Design.Adapters
{
    internal class FormViewDesignerAdapter : DataBoundControlDesignerAdapter
    {
        internal FormViewDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }
    }
}
