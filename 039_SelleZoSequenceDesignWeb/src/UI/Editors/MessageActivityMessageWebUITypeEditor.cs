/*
 * Edits a message activity's message through a grid button whose window options are built from the
 * selected activity.
 */
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Messaging;
using SelleZo.Sequence.Design.Web.UI.WebControls;


namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public class MessageActivityMessageWebUITypeEditor : WebUITypeEditor
	{
		#region CreateValueControl
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new MessageActivityPropertyGridWindowOpenItem(context);
		}

		class MessageActivityPropertyGridWindowOpenItem : PropertyGridWindowOpenItem
		{
			public MessageActivityPropertyGridWindowOpenItem(ITypeDescriptorContext context)
				: base(context)
			{
				// The grid instance must be an Activity, and any other type makes the cast throw
				// when the item is constructed.
				OpenWindowOptions = new MessageActivityOpenWindowOptions((Activity)context.Instance, this);
			}
		}
		#endregion
	}
}
