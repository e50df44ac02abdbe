/*
 * Extends the operational activity's debugging view with one entry, Form/Fields, whose value is
 * the list of field names of the form the activity shows.
 */
using System.Linq;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// A form activity adds the fields of the form it shows.
	/// </summary>
	public class FormActivityDebuggingTypeDescriptionProvider : OperationalActivityDebuggingTypeDescriptionProvider
	{
		protected override void AddInstanceValues(DebuggingTypeDescriptor descriptor, WorkflowInstance workflowInstance, ActivityInstance activityInstance, Activity activity)
		{
			base.AddInstanceValues(descriptor, workflowInstance, activityInstance, activity);
			// The value is built inside a delegate, so the cast and the form lookup run when the
			// delegate is invoked, not here. An activity that is not an IFormActivity throws then,
			// and a missing form gives null.
			descriptor.Add("Form", "Fields", () =>
			{
				Forms.Form form = ((IFormActivity)activity).Form;
				return form == null ? null : form.Fields.Select(f => f.Name).ToList();
			});
		}
	}
}
