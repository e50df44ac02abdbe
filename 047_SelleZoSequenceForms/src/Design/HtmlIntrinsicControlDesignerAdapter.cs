/*
 * Builds design-time HTML for the wrapped control by rendering that control through an
 * HtmlTextWriter into an in-memory string each time the property is read.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using System.IO;

namespace SelleZo.Sequence.Forms.Design {
	
	internal class HtmlIntrinsicControlDesignerAdapter : HtmlControlDesignerAdapter {

		internal HtmlIntrinsicControlDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
			: base(control, element, regionAdapter)
		{ }

		internal override string DesignTimeHtml {
			get {
				var stringWriter = new StringWriter();
				Control.RenderControl(new HtmlTextWriter(stringWriter));
				return stringWriter.ToString();
			}
		}
	}
}
