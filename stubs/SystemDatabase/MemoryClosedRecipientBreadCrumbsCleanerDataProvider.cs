using System;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its cleaner of the recipient breadcrumbs of closed workflow instances, for the
	/// background runtime service's closed recipient breadcrumbs cleaner (084), over the engine's stores (read and
	/// written through their contracts): for each workflow instance of the service's share (id modulo the number of
	/// services) in the execution store that completed or was aborted within the period, it clears the breadcrumbs of
	/// each of its activity instances in the messaging store (none when the engine lists no messaging store). It holds
	/// no rows of its own.
	/// </summary>
	public sealed class MemoryClosedRecipientBreadCrumbsCleanerDataProvider : IClosedRecipientBreadCrumbsCleanerDataProvider
	{
		public void Initialize(NameValueCollection config)
		{
		}

		public void DeleteClosedRecipientBreadCrumbs(int numOfServices, int modValue, DateTime fromDate, DateTime toDate)
		{
			IWorkflowEngine engine = WorkflowRuntime.Engine;
			var execution = engine.GetDataProviderWithCheck<IWorkflowExecutionDataProvider>();
			var messaging = engine.GetDataProvider<IMessagingDataProvider>();
			if (messaging == null)
			{
				return;
			}
			foreach (WorkflowInstanceMetadata workflowInstance in execution.QueryWorkflowInstances(new WorkflowInstanceSelectArguments(), 0)
				.Where(w => (w.Status == WorkflowInstanceStatus.Completed || w.Status == WorkflowInstanceStatus.Aborted) && w.Id % numOfServices == modValue
					&& w.CompletedAt > fromDate && w.CompletedAt <= toDate))
			{
				foreach (ActivityInstanceMetadata activityInstance in execution.GetActivityInstances(workflowInstance.Id))
				{
					messaging.ClearRecipientBreadCrumbs(activityInstance.Id);
				}
			}
		}
	}
}
