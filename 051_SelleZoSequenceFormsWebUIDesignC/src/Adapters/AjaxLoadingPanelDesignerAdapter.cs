/*
 * Connects the loading panel control to the form designer. The provider builds an adapter for a
 * control, its form element and its parent region. The adapter adds nothing to its base, so all
 * design-time behavior comes from there.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Design;


namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class AjaxLoadingPanelDesignerAdapter : Rad.Web.Design.Adapters.RadAjaxLoadingPanelDesignerAdapter
    {
        public AjaxLoadingPanelDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        {

        }
    }


    public class AjaxLoadingPanelDesignerAdapterProvider : FormElementDesignerProvider
    {
        public AjaxLoadingPanelDesignerAdapterProvider() : base() { }

        /// <summary>
        /// The designer host argument is not used; each call returns a new adapter.
        /// </summary>
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new AjaxLoadingPanelDesignerAdapter(control, element, parentRegionAdapter);
        }
    }

}
