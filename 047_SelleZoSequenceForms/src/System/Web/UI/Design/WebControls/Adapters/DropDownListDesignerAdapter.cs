/*
 * Gives drop-down lists the shared list-control designer behaviour with nothing added. A provider
 * builds one such adapter per control, passing on the control, its form element and the parent
 * region adapter, and does not use the designer host.
 */
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace System.Web.UI.Design.WebControls.Adapters
{
	public class DropDownListDesignerAdapter : ListControlDesignerAdapter
	{
		public DropDownListDesignerAdapter(Web.UI.Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
			: base(control, element, regionAdapter)
		{
		}
	}
	
	public  class DropDownListDesignerAdapterProvider : FormElementDesignerProvider
	{
		#region Instantiation

		public DropDownListDesignerAdapterProvider()
		{
		}

		#endregion

		public override FormElementDesigner CreateFormElementDesigner(System.ComponentModel.Design.IDesignerHost designerHost, Web.UI.Control control, IFormElement element, SelleZo.Sequence.Forms.Design.DesignerRegionAdapter parentRegionAdapter)
		{
			return new DropDownListDesignerAdapter(control, element, parentRegionAdapter);
		}
	}
}
