/*
 * Supplies the property grid with a checkbox item for a boolean property, passing the descriptor
 * context straight to the checkbox control.
 */
using System.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;


namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public class BoolWebUITypeEditor : WebUITypeEditor
	{
		#region CreateValueControl
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new PropertyGridCheckBoxItem(context);
		}
		#endregion

	}
}
