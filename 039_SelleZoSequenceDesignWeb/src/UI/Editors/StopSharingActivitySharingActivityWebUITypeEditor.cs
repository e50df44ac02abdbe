/*
 * Lets a stop-sharing activity choose, from a drop-down, which sharing activity it ends. The list
 * holds every SharingActivity in the same workflow, sorted by name and keyed by activity id. A
 * blank first entry appears only while no sharing activity is set, and selecting an empty value
 * stores null.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Security.AccessControl.Activities;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebDesigner;


namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public sealed class StopSharingActivitySharingActivityWebUITypeEditor : WebUITypeEditor
	{
		#region CreateValueControl
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new StopSharingActivitySharingActivityPropertyGridWindowOpenItem(context);
		}
		#endregion CreateValueControl

		#region StopSharingActivitySharingActivityPropertyGridWindowOpenItem
		class StopSharingActivitySharingActivityPropertyGridWindowOpenItem : PropertyGridDropDownItem
		{
			public StopSharingActivitySharingActivityPropertyGridWindowOpenItem(ITypeDescriptorContext context)
				: base(context)
			{
			}

			protected override void SetValue(object value)
			{			
				base.SetValue(value);
			}

			protected override void SetValueCore(object value)
			{
				// The blank item posts an empty string, which becomes null so the property is
				// cleared. Null itself passes through unchanged.
				if (value != null && value.ToString() == string.Empty)
				{
					value = null;
				}
				base.SetValueCore(value);
			}

			protected override void BindDropDownControl()
			{
				StopSharingActivity activity = (StopSharingActivity)this.Instance;
			
				System.Web.UI.WebControls.DropDownList ddl = DropDown;
						
				ddl.Items.Clear();
				// Once a sharing activity is chosen, the blank entry is no longer offered, so the
				// choice can be changed but not cleared from this list.
				if (activity.SharingActivity == null || activity.SharingActivity.Activity == null)
				{
					ddl.Items.Add(new System.Web.UI.WebControls.ListItem("", String.Empty));
				}

				foreach (Activity item in activity.Workflow.Activities.Where(a => a is SharingActivity).OrderBy(a=>a.Name))
				{
					// Values are id strings and texts are names, so two activities with the same
					// name look identical but remain distinct by id.
					ddl.Items.Add(new System.Web.UI.WebControls.ListItem(item.Name, item.Id.ToString()));
				}
			}
		}
		#endregion StopSharingActivitySharingActivityPropertyGridWindowOpenItem
	}
}
