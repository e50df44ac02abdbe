/*
 * Runs task operations for one task instance: fetch, return, submit and complete. Each call builds
 * an operation context around the task and one of four static handlers, then hands it to the base
 * CanExecuteOperation or ExecuteOperation. The SubmitChanges overloads funnel into one internal
 * overload, which casts the manager to TaskActivityDataContextManager and builds a
 * SubmitTaskOperationContext from a SubmitTaskOptions. Those options can also be parsed from a
 * comma-separated string. GetExecutor locates a task by id through the engine's messaging service.
 */
using System;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms.Activities.Operations;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Forms.Activities
{
	public class TaskExecutor : ActivityExecutor<TaskActivity>, SelleZo.Sequence.Activities.Operations.IEntityBoundActivityExecutor,
		ITaskActivityExecutor
	{
		/// <summary>
		/// The conditional keeps evaluation of the base argument from itself throwing on a null
		/// task instance.
		/// </summary>
		public TaskExecutor(TaskInstance taskInstance):base(taskInstance == null ? null : taskInstance.ActivityInstance)
		{
			Utility.Guard.ArgumentNotNull("taskInstance", taskInstance);
			this.taskInstance = taskInstance;
		}

		#region SubmitTaskOptions class

		/// <summary>
		/// Holds four force flags for a submission: redirect, close the parent activity, close this
		/// task, and close all sibling tasks. Only ForceCloseActivity can change after
		/// construction.
		/// </summary>
		public class SubmitTaskOptions
		{
			/// <summary>
			/// The two-flag form makes close-task follow close-activity; for example, (false, true)
			/// closes both the task and the activity without redirecting.
			/// </summary>
			public SubmitTaskOptions(bool forceRedirect, bool forceCloseActivity):this(forceRedirect, forceCloseActivity, forceCloseActivity, false)
			{ }

			public SubmitTaskOptions(bool forceRedirect, bool forceCloseActivity, bool forceCloseTask):this(forceRedirect, forceCloseActivity, forceCloseTask, false)
			{ }

			public SubmitTaskOptions(bool forceRedirect, bool forceCloseActivity, bool forceCloseTask, bool forceCloseAllTasks)
			{
				this.forceRedirect = forceRedirect;
				this.forceCloseActivity = forceCloseActivity;
				this.forceCloseTask = forceCloseTask;
				this.forceCloseAllTasks = forceCloseAllTasks;
			}

			bool forceRedirect;
			public bool ForceRedirect { get { return forceRedirect; } }

			bool forceCloseActivity;
			public bool ForceCloseActivity
			{
				get { return forceCloseActivity; }
				set { forceCloseActivity = value; }
			}

			bool forceCloseTask;
			public bool ForceCloseTask { get { return forceCloseTask; } }

			bool forceCloseAllTasks;
			public bool ForceCloseAllTasks { get { return forceCloseAllTasks; } }

			/// <summary>
			/// Reads only the first and last comma-separated tokens. A first token of "1" sets
			/// redirect and close-activity, a last token of "1" sets close-activity, and a last
			/// token of "2" sets close-all-tasks. Examples: "1" gives redirect and close-activity,
			/// "0,1" gives close-activity only, and "0,2" gives close-all-tasks only. Null or empty
			/// leaves all flags false, and middle tokens are ignored.
			/// </summary>
			internal static TaskExecutor.SubmitTaskOptions Parse(string submit)
			{
				bool forceRedirect = false;
				bool forceCloseActivity = false;
				bool forceCloseAllTasks = false;
				if (!string.IsNullOrEmpty(submit))
				{
					string[] submits = submit.Split(',');
					if (submits[0] == "1")
					{
						forceRedirect = true;
					}

					if (submits[0] == "1" || submits[submits.Length - 1] == "1")
					{
						forceCloseActivity = true;
					}

					if (submits[submits.Length - 1] == "2")
					{
						forceCloseAllTasks = true;
					}
				}

				// Each parsed flag goes to its own slot; the submit string never sets
				// close-task.
				return new TaskExecutor.SubmitTaskOptions(forceRedirect, forceCloseActivity, false, forceCloseAllTasks);
			}
		}
		#endregion

		TaskInstance taskInstance;
		internal TaskInstance TaskInstance
		{
			get { return taskInstance; }
		}

		/// <summary>
		/// These handlers are static, so every executor shares the same four instances.
		/// </summary>
		static SubmitTaskOperationHandler submitHandler = new SubmitTaskOperationHandler();
		static IOperationHandler completeHandler = TaskActivityOperationHandlerFactory.CreateCompleteTaskOperationHandler<CompleteTaskOperationContext>();
		static IOperationHandler fetchHandler = TaskActivityOperationHandlerFactory.CreateFetchTaskOperationHandler<FetchTaskOperationContext>();
		static IOperationHandler returnHandler = TaskActivityOperationHandlerFactory.CreateReturnTaskOperationHandler<ReturnTaskOperationContext>();

		/// <summary>
		/// Each query builds a throwaway context, so it checks the operation without running it;
		/// the paired method builds a new context and executes it.
		/// </summary>
		public bool CanFetch()
		{
			FetchTaskOperationContext context = new FetchTaskOperationContext(fetchHandler, taskInstance);
			return CanExecuteOperation(context);
		}

		public void Fetch()
		{
			FetchTaskOperationContext context = new FetchTaskOperationContext(fetchHandler, taskInstance);
			ExecuteOperation(context);
		}

		public bool CanReturn()
		{
			ReturnTaskOperationContext context = new ReturnTaskOperationContext(returnHandler, taskInstance);
			return CanExecuteOperation(context);
		}

		public void Return()
		{
			ReturnTaskOperationContext context = new ReturnTaskOperationContext(returnHandler, taskInstance);
			ExecuteOperation(context);
		}

		public DataContextManager CreateDataManager()
		{
			return new TaskActivityDataContextManager(((Core.IFormDefinition)this.ActivityInstance.Activity).DataModel, this);
		}

		public DataContext CreateDataContext()
		{
			return CreateDataManager().GetDataContext();
		}

		/// <summary>
		/// The check uses a plain TaskOperationContext, so the submit handler's checks see no data
		/// manager or flags.
		/// </summary>
		public bool CanSubmitChanges()
		{
			TaskOperationContext context = new TaskOperationContext(submitHandler, taskInstance);
			return CanExecuteOperation(context);
		}

		/// <summary>
		/// Submit changes commited in specified DataContextManager.
		/// </summary>
		/// <param name="dataManager">Containing commited changes that need to be submited</param>
		/// <param name="forceCloseTask">Force closing of this task</param>
		/// <param name="forceCloseActivity">Force closing of the parent activity</param>
		public void SubmitChanges(DataContextManager dataManager, bool forceCloseTask, bool forceCloseActivity)
		{
			// forceCloseActivity fills both the redirect and close-activity slots, so closing the
			// activity here also forces a redirect; close-all-tasks stays false.
			SubmitTaskOptions submitOptions = new SubmitTaskOptions(forceCloseActivity, forceCloseActivity, forceCloseTask);
			SubmitChanges(dataManager, submitOptions);
		}

		/// <summary>
		/// Submit changes commited in specified DataContextManager.
		/// </summary>
		/// <param name="dataManager">Containing commited changes that need to be submited</param>
		/// <param name="forceCloseTask">Force closing of this task</param>
		/// <param name="forceCloseActivity">Force closing of the parent activity</param>
		/// <param name="forceRedirect">Force redirect from parent activity for child tasks</param>
		public void SubmitChanges(DataContextManager dataManager, bool forceCloseTask, bool forceCloseActivity, bool forceRedirect)
		{
			// Passes no change list and never sets close-all-tasks; use the SubmitTaskOptions
			// overload to set it.
			Utility.Guard.ArgumentIsOfType("dataManager", typeof(TaskActivityDataContextManager), dataManager, true);

			SubmitChanges(dataManager, null, forceCloseTask, false, forceCloseActivity, forceRedirect);
		}

		public void SubmitChanges(DataContextManager dataManager, SubmitTaskOptions submitOptions)
		{
			Utility.Guard.ArgumentIsOfType("dataManager", typeof(TaskActivityDataContextManager), dataManager, true);

			SubmitChanges(dataManager, null, submitOptions);
		}

		void SelleZo.Sequence.Activities.Operations.IEntityBoundActivityExecutor.SubmitChanges(DataContextManager dataManager, object submitArgument)
		{
			// Accepts either ready-made options or a string for Parse; any other object, or null,
			// becomes all-false options because the as-cast yields null.
			SubmitTaskOptions submitOptions = submitArgument as SubmitTaskOptions;
			if (submitOptions == null)
				submitOptions = SubmitTaskOptions.Parse(submitArgument as string);

			SubmitChanges(dataManager, submitOptions);
		}
		
		/// <summary>
		/// Submit changes made to task data context.
		/// </summary>
		/// <param name="changes">Changes in task data context to be incorporated in the task.</param>
		/// <param name="forceCloseTask">Force close current task. Same as CompleteTask operation.</param>
		/// <param name="forceCloseAllTasks">Force close all sibling tasks.</param>
		/// <param name="forceCloseActivity">Force close parent activity.</param>
		internal void SubmitChanges(DataContextManager dataManager, DataContext[] changes, bool forceCloseTask, bool forceCloseAllTasks, bool forceCloseActivity, bool forceRedirect)
		{
			SubmitTaskOptions submitOptions = new SubmitTaskOptions(forceRedirect, forceCloseActivity, forceCloseTask, forceCloseAllTasks);
			SubmitChanges(dataManager, changes, submitOptions);
		}
		
		internal void SubmitChanges(DataContextManager dataManager, DataContext[] changes, SubmitTaskOptions submitOptions)
		{
			// The cast throws InvalidCastException for any other manager type; a null manager
			// passes the cast and reaches the context as null.
			TaskActivityDataContextManager manager = (TaskActivityDataContextManager)dataManager;

			SubmitTaskOperationContext submitContext = new SubmitTaskOperationContext(submitHandler, taskInstance, manager, changes, submitOptions.ForceCloseTask, submitOptions.ForceCloseAllTasks, submitOptions.ForceCloseActivity, submitOptions.ForceRedirect);
			ExecuteOperation(submitContext);
		}

		public bool CanCompleteTask()
		{
			TaskOperationContext context = new TaskOperationContext(completeHandler, taskInstance);
			return CanExecuteOperation(context);
		}

		public void CompleteTask(bool forceCloseActivity)
		{
			// A single flag drives both close-activity and redirect.
			CompleteTask(forceCloseActivity, forceCloseActivity);
		}

		public void CompleteTask(bool forceCloseActivity, bool forceRedirect)
		{
			// Unlike submission, completion carries only the close-activity and redirect flags,
			// with no data manager or change list.
			CompleteTaskOperationContext context = new CompleteTaskOperationContext(completeHandler, taskInstance, forceCloseActivity, forceRedirect);
			ExecuteOperation(context);
		}

		public static TaskExecutor GetExecutor(long taskInstanceId)
		{
			// Uses the global WorkflowRuntime.Engine; pass an engine explicitly to look the task
			// up in a different one.
			return GetExecutor(taskInstanceId, WorkflowRuntime.Engine);
		}

		public static TaskExecutor GetExecutor(long taskInstanceId, IWorkflowEngine engine)
		{
			Utility.Guard.ArgumentNotNull("engine", engine);

			// A missing task instance and one with no activity instance throw different errors, so
			// a returned executor always has an activity instance to work on.
			TaskInstance taskInstance = engine.GetServiceWithCheck<IMessagingService>().GetMessageInstance<TaskInstance>(taskInstanceId);
			if (taskInstance == null)
				throw Utility.ThrowUtil.TaskInstanceDoesNotExist(taskInstanceId);

			if (taskInstance.ActivityInstance == null)
				throw Utility.ThrowUtil.TaskInstanceDoesNotBelongToActivityInstance(taskInstanceId);

			return new TaskExecutor(taskInstance);
		}
	}
}
