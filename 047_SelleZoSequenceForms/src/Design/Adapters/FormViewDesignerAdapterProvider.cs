/*
 * Maps a form view control to its designer adapter, so form view elements get the data-bound smart
 * tag and property handling.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;

namespace SelleZo.Sequence.Forms.Design.Adapters
{
    public sealed class FormViewDesignerAdapterProvider : FormElementDesignerProvider
    {
        public FormViewDesignerAdapterProvider() : base() { }

        /// <summary>
        /// The designer host is not used. The adapter is built from the control, its element and
        /// the parent region adapter.
        /// </summary>
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new FormViewDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}
