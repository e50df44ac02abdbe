using System;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Client.Controllers
{
	/// <summary>
	/// The explorer's controller of the open workflow instance, loaded from a request: the
	/// instance it names directly or through an activity or message instance, or a new instance
	/// of the workflow it names.
	/// </summary>
	public class WorkflowController : RootWorkflowController
	{
		public WorkflowController(IServiceProvider container)
			: base(container)
		{
		}

		public WorkflowInstance WorkflowInstance { get; private set; }

		public event EventHandler WorkflowInstanceLoaded;

		public event EventHandler WorkflowInstanceCreated;

		/// <summary>
		/// Loads the instance the request names through the engine's services; a request naming
		/// nothing but a workflow starts that workflow. Returns false when the request names nothing.
		/// </summary>
		public virtual bool Load(IWorkflowRequest request)
		{
			var engine = WorkflowRuntime.Engine;
			var execution = engine.GetService<IWorkflowExecutionService>();
			WorkflowInstance instance = null;
			bool created = false;

			if (request.WorkflowInstanceId > 0)
			{
				instance = execution.GetWorkflowInstance(request.WorkflowInstanceId);
			}
			else if (request.ActivityInstanceId > 0)
			{
				instance = execution.GetActivityInstance(request.ActivityInstanceId).WorkflowInstance;
			}
			else if (request.MessageInstanceId > 0)
			{
				var message = engine.GetService<IMessagingService>().GetMessageInstance(request.MessageInstanceId);
				instance = execution.GetWorkflowInstance(message.WorkflowInstanceId.Value);
			}
			else if (request.WorkflowId != Guid.Empty)
			{
				instance = execution.StartWorkflow(request.WorkflowId);
				created = true;
			}

			if (instance == null)
				return false;

			SetWorkflowInstance(instance);
			if (created)
				WorkflowInstanceCreated?.Invoke(this, EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// Makes the instance the open one and raises WorkflowInstanceLoaded.
		/// </summary>
		public void SetWorkflowInstance(WorkflowInstance instance)
		{
			WorkflowInstance = instance;
			WorkflowInstanceLoaded?.Invoke(this, EventArgs.Empty);
		}
	}
}
