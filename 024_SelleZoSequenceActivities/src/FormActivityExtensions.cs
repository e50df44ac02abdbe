/*
 * Lists the subform fields of the form that a form activity's FormRef points at, by finding that
 * form by Id in the workflow's forms.
 */
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Activities
{
	internal static class FormActivityExtensions
	{
		internal static IEnumerable<SubformField> GetSubformFields( this FormActivity activity )
		{
			return activity.Workflow.Forms.Where( form => form.Id == activity.FormRef.ToId ).FirstOrDefault().Fields.OfType<SubformField>();
		}
	}
}
