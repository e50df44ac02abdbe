/*
 * Gives the async upload control a form-designer adapter whose property grid leaves out its
 * handler URLs and upload folders. The provider creates one adapter per control, passing the
 * parent region adapter through and ignoring the designer host.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class AsyncFileUploadDesignerAdapter : Rad.Web.Design.Adapters.RadAsyncUploadDesignerAdapter
    {
        public AsyncFileUploadDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        {

        }

        /// <summary>
        /// The base filter runs first, so these four hides apply on top of whatever it already
        /// removed or kept.
        /// </summary>
        protected override void FilterProperties(System.Collections.IDictionary properties)
        {
            base.FilterProperties(properties);

            // Hiding these names keeps the server handler endpoints and folder paths out of the
            // form designer's property grid.
            HideProperty("HttpHandlerUrl", properties);
            HideProperty("ProgressHandlerUrl", properties);
            HideProperty("TemporaryFolder", properties);
            HideProperty("TargetFolder", properties);
        }

    }

    public class AsyncFileUploadDesignerAdapterProvider : FormElementDesignerProvider
    {
        public AsyncFileUploadDesignerAdapterProvider() : base() { }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new AsyncFileUploadDesignerAdapter(control, element, parentRegionAdapter);
        }
    }

}
