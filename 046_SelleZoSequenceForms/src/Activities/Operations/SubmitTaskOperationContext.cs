/*
 * Carries a task submission to SubmitTaskOperationHandler: the task instance, its data context
 * manager, optional change-tracked contexts and four flags. The base task context stores
 * close-activity and redirect; this class keeps close-task and close-all-tasks.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Forms.Activities.Operations
{
	public sealed class SubmitTaskOperationContext : TaskOperationContext
	{
		/// <summary>
		/// The short form turns off all four flags, so the submission neither closes nor redirects
		/// anything.
		/// </summary>
		internal SubmitTaskOperationContext(SubmitTaskOperationHandler handler, TaskInstance taskInstance, TaskActivityDataContextManager dataContextManager, DataContext[] changes)
			: this(handler, taskInstance, dataContextManager, changes, false, false, false, false)
		{ }

		internal SubmitTaskOperationContext(SubmitTaskOperationHandler handler, TaskInstance taskInstance, TaskActivityDataContextManager dataContextManager, DataContext[] changes, bool forceCloseTask, bool forceCloseAllTasks, bool forceCloseActivity, bool forceRedirect) : base(handler, taskInstance, forceCloseActivity, forceRedirect)
		{
			this.dataContextManager = dataContextManager;
			this.forceCloseTask = forceCloseTask;
			this.forceCloseAllTasks = forceCloseAllTasks;
			this.changes = changes;
		}

		TaskActivityDataContextManager dataContextManager;
		/// <summary>
		/// Typed as the base manager for callers, though the constructor only lets a
		/// TaskActivityDataContextManager be stored.
		/// </summary>
		public DataContextManager DataContextManager
		{
			get { return dataContextManager; }
		}

		bool forceCloseTask;
		public bool ForceCloseTask
		{
			get { return forceCloseTask; }
		}

		bool forceCloseAllTasks;
		public bool ForceCloseAllTasks
		{
			get { return forceCloseAllTasks; }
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
