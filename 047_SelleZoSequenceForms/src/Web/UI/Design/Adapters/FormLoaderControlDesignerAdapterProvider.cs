/*
 * Factory that the form designer calls to get a FormLoaderControlDesignerAdapter for a control and
 * its form element, handing the parent region adapter on to it.
 */
namespace SelleZo.Sequence.Forms.Web.UI.Design.Adapters
{
    using System.ComponentModel.Design;
    using System.Web.UI;
    using SelleZo.Sequence.Forms.Design;
    using SelleZo.Sequence.Forms.Design.Adapters;

    public class FormLoaderControlDesignerAdapterProvider : FormElementDesignerProvider
    {
        public FormLoaderControlDesignerAdapterProvider()
        {
        }

        #region IFormElementDesignerProvider Members

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new FormLoaderControlDesignerAdapter(control, element, parentRegionAdapter);
        }

        #endregion
    }
}
