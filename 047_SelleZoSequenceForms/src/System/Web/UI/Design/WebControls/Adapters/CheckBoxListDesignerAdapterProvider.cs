/*
 * Creates a CheckBoxListDesignerAdapter for each control handed to the provider, passing on the
 * control, its form element and the parent region adapter; the designer host is not used.
 */
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace System.Web.UI.Design.WebControls.Adapters
{
	public class CheckBoxListDesignerAdapterProvider : FormElementDesignerProvider
	{
		#region Instantiation

		public CheckBoxListDesignerAdapterProvider()
		{
		}

		#endregion

		public override FormElementDesigner CreateFormElementDesigner(System.ComponentModel.Design.IDesignerHost designerHost, Web.UI.Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
		{
			return new CheckBoxListDesignerAdapter(control, element, parentRegionAdapter);
		}
	}
}
