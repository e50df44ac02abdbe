/*
 * Creates a WorkflowFormDesigner for a form page or form field page only when the query string
 * carries both a parseable, non-empty workflowId and activityId; otherwise it returns false with a
 * null editor.
 */
namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	using System;
	using SelleZo.Sequence.Activities;
	using SelleZo.Sequence.Forms;
	using SelleZo.Sequence.Utility;

	public sealed class WorkflowFormDesignerFactory: FormDesignerFactory
	{
		public override bool TryCreate(FormPage page, out FormDesigner editor)
		{
			editor = null;

			var workflowId = Guid.Empty;
			var activityId = Guid.Empty;

			// Both ids must parse and be non-empty; a missing activityId alone is enough to
			// decline.
			if (GuidUtil.TryParse(page.Request.QueryString["workflowId"], out workflowId) && GuidUtil.TryParse(page.Request.QueryString["activityId"], out activityId) && workflowId != Guid.Empty && activityId != Guid.Empty)
			{
				editor = new WorkflowFormDesigner(page);
				return true;
			}

			return false;
		}

		public override bool TryCreate(FormFieldPage page, out FormDesigner editor)
		{
			editor = null;

			var workflowId = Guid.Empty;
			var activityId = Guid.Empty;

			if (GuidUtil.TryParse(page.Request.QueryString["workflowId"], out workflowId) && GuidUtil.TryParse(page.Request.QueryString["activityId"], out activityId) && workflowId != Guid.Empty && activityId != Guid.Empty)
			{
				editor = new WorkflowFormDesigner(page);
				return true;
			}

			return false;
		}
	}
}
