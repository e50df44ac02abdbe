/*
 * Edits a built-in command activity's bindings through a grid button that opens the activity
 * details window on its bindings tab. The grid cell shows the activity's current bindings text.
 */
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public class BuiltInCommandActivityBindindsXmlWebUITypeEditor : WebUITypeEditor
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
				// The cast expects the grid's selected instance to be an Activity, and any other
				// instance throws InvalidCastException while the item is being built.
				ActivityDetailsOpenWindowOptions options = new ActivityDetailsOpenWindowOptions((Activity)context.Instance, this);
				options.DetailsPageIndex = 2; // Built-in command activity bindings tab.
				OpenWindowOptions = options;
			}

			protected override void OnPreRender(System.EventArgs e)
			{
				// Text is refreshed just before rendering, so it shows bindings changed during the
				// postback. Instances that are not dynamic method activities keep the base text.
				IDynamicMethodActivity activity = this.Instance as IDynamicMethodActivity;
				if (activity != null)
				{
					this.Text = activity.Method.Bindings;
				}

				base.OnPreRender(e);
			}
		}
		#endregion
	}
}
