/*
 * Plugs the button control into the form designer through an adapter that takes all design-time
 * behavior from its base and adds none. The provider is the factory the designer calls to get that
 * adapter for a control.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class ButtonDesignerAdapter : Rad.Web.Design.Adapters.RadButtonDesignerAdapter
    {
        public ButtonDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {

        }

    }

    public class ButtonDesignerAdapterProvider : FormElementDesignerProvider
    {
        public ButtonDesignerAdapterProvider() : base() { }

        /// <summary>
        /// The designer host is unused; each call returns a fresh adapter.
        /// </summary>
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new ButtonDesignerAdapter(control, element, parentRegionAdapter);
        }
    }

}
