/*
 * Adapts the text control for the form designer by wrapping its design-time markup and adding Text
 * as a basic property. The provider creates one adapter per control.
 */
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using System.ComponentModel.Design;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
	public class TextDesignerAdapter : ControlDesignerAdapter
	{
		public TextDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
			: base(control, element, regionAdapter)
		{

		}


		/// <summary>
		/// The wrapper turns the rendered text into one inline-block box, so it flows inline on the
		/// design surface yet keeps block dimensions.
		/// </summary>
		internal override string DesignTimeHtml
		{
			get
			{
				return "<div style=\"display:inline-block;\">" + base.DesignTimeHtml + "</div>";
			}
		}

		protected override void FilterBasicProperties(System.Collections.IDictionary properties)
		{
			base.FilterBasicProperties(properties);

			MarkAsBasicUIProperty("Text", properties);
		}
	}

	public class TextDesignerAdapterProvider : FormElementDesignerProvider
	{
		public TextDesignerAdapterProvider() : base() { }

		public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
		{
			return new TextDesignerAdapter(control, element, parentRegionAdapter);
		}
	}
}
