/*
 * Supplies design-time HTML for a data-bound literal control: the control's Text, or a visible
 * placeholder when Text is null.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;

namespace SelleZo.Sequence.Forms.Design {
    internal class DesignerDataBoundLiteralControlAdapter : HtmlControlDesignerAdapter {

        public DesignerDataBoundLiteralControlAdapter(Control control, IFormElement element,
            DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter) {
        }

        internal override string DesignTimeHtml {
            get {
                // The placeholder is HTML-encoded, so "<%# %>" shows as literal text on the design
                // surface rather than being read as markup.
                return ((DesignerDataBoundLiteralControl)Control).Text ?? HttpUtility.HtmlEncode("<%# %>");
            }
        }

        internal override void Initialize(FormDocumentDesigner rootDesigner) {
            base.Initialize(rootDesigner);
        }

    }

}
