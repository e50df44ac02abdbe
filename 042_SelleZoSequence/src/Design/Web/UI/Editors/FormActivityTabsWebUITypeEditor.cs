/*
 * Supplies a property grid item that opens the form tabs window for an activity. It passes the
 * activity's workflow id and activity id as query string values, set up once in the constructor.
 */
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Common;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	/// <summary>
	/// Represents the web based user interface type editor used to edit the form tabs of an activity.
	/// </summary>
	public class FormActivityTabsWebUITypeEditor : SelleZo.Sequence.Design.Web.WebUITypeEditor
	{
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new ActivityFormTabsPropertyGridWindowOpenItem(context);
		}

		private class ActivityFormTabsPropertyGridWindowOpenItem : PropertyGridWindowOpenItem
		{
			public ActivityFormTabsPropertyGridWindowOpenItem(ITypeDescriptorContext context) : base(context)
			{
				FormTabsOpenWindowOptions value = new FormTabsOpenWindowOptions(this);
				// The cast throws when the grid instance is not an Activity, and a null Workflow
				// fails on the next line.
				Activity activity = (Activity)context.Instance;
				value.QueryString.Add("workflowId", activity.Workflow.Id.ToString());
				value.QueryString.Add("activityId", activity.Id.ToString());
				OpenWindowOptions = value;
			}
		}
	}
}
