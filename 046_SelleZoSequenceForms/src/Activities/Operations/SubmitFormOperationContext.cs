/*
 * Carries a form submission to SubmitFormOperationHandler: the activity instance, the form's data
 * context manager, an optional array of change-tracked contexts, and the force-close and
 * force-redirect flags that the base context keeps.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Forms.Activities.Operations
{
	public sealed class SubmitFormOperationContext : ActivityOperationContext
	{
		/// <summary>
		/// The short form submits without forcing a close or a redirect.
		/// </summary>
		internal SubmitFormOperationContext(SubmitFormOperationHandler handler, ActivityInstance activityInstance, FormActivityDataContextManager dataContextManager, DataContext[] changes)
			: this(handler, activityInstance, dataContextManager, changes, false, false)
		{ }

		internal SubmitFormOperationContext(SubmitFormOperationHandler handler, ActivityInstance activityInstance, FormActivityDataContextManager dataContextManager, DataContext[] changes, bool forceCloseActivity, bool forceRedirect) : base(handler, activityInstance, forceCloseActivity, forceRedirect)
		{
			this.dataContextManager = dataContextManager;
			this.changes = changes;
		}

		FormActivityDataContextManager dataContextManager;
		/// <summary>
		/// Exposed as the base manager type; the handler casts it back to
		/// FormActivityDataContextManager before submitting.
		/// </summary>
		public DataContextManager DataContextManager
		{
			get { return dataContextManager; }
		}

		DataContext[] changes;
		/// <summary>
		/// Change Tracked data context.
		/// </summary>
		internal DataContext[] Changes
		{
			get { return changes; }
		}
	}
}
