using System;

namespace SelleZo.Sequence.Client.Controllers
{
	/// <summary>
	/// The container's controller of the workflow instance; activity controllers and form adapters
	/// run activities through it.
	/// </summary>
	public class RootWorkflowController : Controller
	{
		public RootWorkflowController(IServiceProvider container)
			: base(container)
		{
		}

		/// <summary>
		/// Executes the context (redirecting when asked) and throws the error the execution
		/// ended with. After a closing run the workflow's default view is the one to show next.
		/// </summary>
		public virtual IDelegateCommand<bool> ExecuteActivity(ActivityExecutionContext context, bool forceCloseActivity, bool forceRedirect)
		{
			context.Execute(forceRedirect);
			if (context.Error != null)
				throw context.Error;

			return forceCloseActivity ? DefaultViewCommand : null;
		}
	}
}
