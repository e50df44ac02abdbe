/*
 * Edits a built-in command activity's method through a grid button that opens the activity details
 * window on its method page. The grid cell is labelled with the name of the method that the
 * activity's stored signature points to.
 */
using System.Linq;
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public class BuiltInCommandActivityCommandWebUITypeEditor : WebUITypeEditor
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
				// As in the bindings editor, the grid instance must be an Activity, or the cast
				// throws during construction.
				ActivityDetailsOpenWindowOptions options = new ActivityDetailsOpenWindowOptions((Activity)context.Instance, this);
				options.DetailsPageIndex = 1; // Method/Options.
				OpenWindowOptions = options;
			}

			protected override void OnPreRender(System.EventArgs e)
			{
				IDynamicMethodActivity activity = Instance as IDynamicMethodActivity;
				// The method lookup runs only when a type name is set. Otherwise the cell keeps
				// the base text.
				if (activity != null && activity.Method != null && !string.IsNullOrEmpty(activity.Method.TypeName))
				{
					// Matches each reflected method's ToString against the stored signature, so
					// overloads are told apart by their full signature. If nothing matches, Text
					// is left unchanged.
					var methodInfo = activity.Method.Factory.Reflector.GetMethods(activity.Method.TypeName).FirstOrDefault(a=>a.ToString() == activity.Method.Signature);
					if (methodInfo != default(System.Reflection.MethodInfo))
					{
						Text = methodInfo.Name;
					}
				}
				base.OnPreRender(e);
			}
		}
		#endregion
	}
}
