/*
 * Edits a data activity's query through a grid button that opens the activity details window on
 * page index 1 for the selected activity.
 */
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public class DataActivityQueryWebUITypeEditor : WebUITypeEditor
	{
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new ActivityDetailsPropertyGridWindowOpenItem(context);
		}

		#region ActivityDetailsPropertyGridWindowOpenItem
		class ActivityDetailsPropertyGridWindowOpenItem : PropertyGridWindowOpenItem
		{
			public ActivityDetailsPropertyGridWindowOpenItem(ITypeDescriptorContext context)
				: base(context)
			{
				// The grid instance must be an Activity, or the cast throws while the item is
				// being constructed.
				ActivityDetailsOpenWindowOptions options = new ActivityDetailsOpenWindowOptions((Activity)context.Instance, this);
				options.DetailsPageIndex = 1;
				OpenWindowOptions = options;
			}
		}
		#endregion
	}
}
