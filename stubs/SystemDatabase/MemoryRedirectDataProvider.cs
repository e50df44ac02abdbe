using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Providers;
using SelleZo.Sequence.WindowsServices.Subscription.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of automatic redirection, for the background runtime service's
	/// redirector (084) and the workflow redirect job (068), as SqlRedirectDataProvider is for both. The instances due
	/// for redirection are those of the engine's execution store (read through its contract) that are not completed,
	/// deleted or aborted and whose next redirect date lies after the last redirect date and not after the current one,
	/// of the caller's share (id modulo the number of services), after the last id handed out, in id order, a page at
	/// a time. The last redirect date of a service instance is a column of its row in the subscriber store
	/// (<see cref="MemorySubscriberDataProvider"/>) when the engine lists one; otherwise (the redirect job's work-batch
	/// providers) this store keeps the dates, 1970-01-01 until one is written, in memory for the life of the engine.
	/// The redirect job is never found enabled: the stand-in keeps no jobs table.
	/// </summary>
	public sealed class MemoryRedirectDataProvider : IRedirectDataProvider, IRedirectDataProviderInternal,
		SelleZo.Sequence.Jobs.WorkflowRedirect.Data.IRedirectDataProvider
	{
		static readonly WorkflowInstanceStatus[] Closed = { WorkflowInstanceStatus.Completed, WorkflowInstanceStatus.Deleting, WorkflowInstanceStatus.Deleted, WorkflowInstanceStatus.Aborting, WorkflowInstanceStatus.Aborted };
		readonly Dictionary<Guid, DateTime> lastRedirects = new Dictionary<Guid, DateTime>();

		public void Initialize(NameValueCollection config)
		{
		}

		public IEnumerable<long> SelectWorkflowInstances(int numOfServices, int modValue, int pageSize, long lastWorkflowInstanceId, DateTime lastRedirectDate, DateTime currentRedirectDate)
		{
			var execution = WorkflowRuntime.Engine.GetDataProviderWithCheck<IWorkflowExecutionDataProvider>();
			return execution.QueryWorkflowInstances(new WorkflowInstanceSelectArguments(), 0)
				.Where(w => !Closed.Contains(w.Status) && w.Id % numOfServices == modValue && w.Id > lastWorkflowInstanceId
					&& w.NextRedirect > lastRedirectDate && w.NextRedirect <= currentRedirectDate)
				.Select(w => w.Id).OrderBy(id => id).Take(pageSize > 0 ? pageSize : int.MaxValue).ToList();
		}

		static MemorySubscriberDataProvider Subscribers
		{
			get { return WorkflowRuntime.Engine.GetDataProvider<ISubscriberDataProvider>() as MemorySubscriberDataProvider; }
		}

		public DateTime GetLastRedirectAt(Guid instanceId)
		{
			if (Subscribers != null)
			{
				return Subscribers.GetLastRedirectAt(instanceId);
			}
			lock (lastRedirects)
			{
				DateTime lastRedirectAt;
				return lastRedirects.TryGetValue(instanceId, out lastRedirectAt) ? lastRedirectAt : new DateTime(1970, 1, 1);
			}
		}

		public void UpdateLastRedirectAt(Guid instanceId, DateTime lastRedirectAt)
		{
			if (Subscribers != null)
			{
				Subscribers.UpdateLastRedirectAt(instanceId, lastRedirectAt);
				return;
			}
			lock (lastRedirects)
				lastRedirects[instanceId] = lastRedirectAt;
		}

		bool IRedirectDataProviderInternal.CheckIfRedirectJobIsEnabled()
		{
			return false;
		}
	}
}
