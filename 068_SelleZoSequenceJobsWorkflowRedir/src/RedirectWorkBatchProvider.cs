using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Logging;

namespace SelleZo.Sequence.Jobs.WorkflowRedirect
{
	/// <summary>
	/// Retrieves workflow instances from Sequence for workflow redirects.
	/// </summary>
	/// <remarks>
	/// Uses the Sequence object model to retrieve workflow instances in 
	/// progress that had their redirect date updated (delegations and bulk redirects).
	/// 
	/// Uses <see cref="SynchronizationTracker"/> to track if an item was pending and so shouldn't be 
	/// retrieved.
	/// </remarks>
	internal sealed class RedirectWorkBatchProvider : IWorkBatchProvider, IDisposable, IMightDelay
	{
		// Note: this must never change.
		// Note: when multiple WorkBatchProviders are configured and should work together, this Guid must be the 
		// same in all of them.
		private Guid workBatchProviderId => new Guid("05766FA7-9B56-4644-8DCF-4B47BF52E59F");

		// When GetNext is called and we're up to date, we wait this interval before checking for updates again in 
		// the database.
		private static readonly TimeSpan nextWaitInterval = TimeSpan.FromSeconds(10);

		private readonly ILogger logger;
		private readonly SynchronizationTracker tracker;
		private readonly object forceTokenLock;
		
		private long lastWorkflowInstanceId;
		private DateTime lastRedirectDate;
		private DateTime currentRedirectDate;
		private CancellationTokenSource forceToken;

		/// <summary>
		/// Initializes a new instance of the <see cref="RedirectWorkBatchProvider"/> class.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="logger">A logger.</param>
		public RedirectWorkBatchProvider(IServiceProvider serviceProvider, ILogger logger)
		{
			this.logger = logger;

			tracker = new SynchronizationTracker(serviceProvider, workBatchProviderId, logger);
			
			lastWorkflowInstanceId = 0;
			currentRedirectDate = DateTime.UtcNow;
			lastRedirectDate = tracker.GetLastRedirect();
			forceToken = new CancellationTokenSource();
			forceTokenLock = new object();
		}

		/// <inheritdoc/>
		public bool CanGetNext()
		{
			return true;
		}

		/// <inheritdoc/>
		public async Task<WorkBatch> GetNextAsync(int count, CancellationToken cancellationToken)
		{
			int batchCount;
			WorkBatch workBatch;
			IEnumerable<long> selectedWorkflowInstances;
			DateTime runDate;

			while (true)
			{
				runDate = DateTime.UtcNow;
				// The batch timestamp is the lower bound of the window being read, so a finished
				// batch records only a date whose earlier changes have all been selected.
				workBatch = new WorkBatch
				{
					Id = Guid.NewGuid(),
					Timestamp = lastRedirectDate
				};

				// Querying in Sequence is slow, so do it in two steps
				// First select the workflow instance IDs
				selectedWorkflowInstances = tracker.SelectWorkflowInstances(
					count, 
					lastWorkflowInstanceId,
					lastRedirectDate, 
					currentRedirectDate);

				// Then get our objects
				workBatch.AddedItems = tracker.GetNonPendingBatchItems(selectedWorkflowInstances);

				batchCount = workBatch.AddedItems.Count;
				// Must run on every pass, even when every selected item was pending, otherwise
				// paging would never advance past a page full of pending items and the loop would
				// select them forever.
				AdaptSelectWorkflowInstancesParameters(selectedWorkflowInstances, count, runDate);

				// An empty batch is only returned when cancellation was requested; otherwise the
				// loop waits and polls again. TryWait always returns true, so the wait itself
				// never ends the loop.
				if (batchCount == 0 && !cancellationToken.IsCancellationRequested && await TryWait(cancellationToken))
				{
					continue;
				}

				break;
			}

			if (logger.IsDebugEnabled())
			{
				logger.Debug($"[GetNextAsync] Returning WorkBatch id '{workBatch.Id}'. " +
					$"Timestamp: '{workBatch.Timestamp}.{workBatch.Timestamp.Millisecond}'. " +
					$"{batchCount}/{count} instances: {workBatch.AddedItems.FormatAsString()}.");
			}
			else if (logger.IsInformationEnabled())
			{
				logger.Information($"[GetNextAsync] Returning WorkBatch id '{workBatch.Id}'. " +
					$"Timestamp: '{workBatch.Timestamp}.{workBatch.Timestamp.Millisecond}'. " +
					$"{batchCount}/{count} instances.");
			}
			
			return workBatch;
		}
		
		/// <inheritdoc/>
		public void SetPending(WorkBatch workBatch)
		{
			if (logger.IsDebugEnabled())
			{
				logger.Debug($"[SetPending] Setting as pending WorkBatch id '{workBatch.Id}' " +
					$"with ({workBatch.AddedItems.Count()}) instances: {workBatch.AddedItems.FormatAsString()}.");
			}
			else if (logger.IsInformationEnabled())
			{
				logger.Information($"[SetPending] Setting as pending WorkBatch id '{workBatch.Id}' " +
					$"with ({workBatch.AddedItems.Count()}) instances.");
			}
			
			foreach (var pendingItem in workBatch.AddedItems)
			{
				var workflowInstanceId = (long)pendingItem.Key;

				tracker.TryAdd(workBatch.Id, workflowInstanceId, workBatch.Timestamp);
			}
		}
		
		/// <inheritdoc/>
		public void SetFailed(WorkBatch workBatch)
		{
			if (logger.IsDebugEnabled())
			{
				logger.Warning($"[SetFailed] Setting as failed WorkBatch id '{workBatch.Id}' " +
					$"with ({workBatch.AddedItems.Count()}) instances: {workBatch.AddedItems.FormatAsString()}.");
			}
			else if (logger.IsWarningEnabled())
			{
				logger.Warning($"[SetFailed] Setting as failed WorkBatch id '{workBatch.Id}' " +
					$"with ({workBatch.AddedItems.Count()}) instances.");
			}

			// The batch is only dropped from tracking; the redirect date is not advanced, so its
			// items become selectable again on a later window only if their redirect date changes.
			tracker.TryRemove(workBatch.Id, out var _);
		}
		
		/// <inheritdoc/>
		public void SetFinished(WorkBatchReport workBatchReport)
		{
			// The last handled redirect date only moves when the batch was still tracked, so a
			// duplicate or late finish for the same batch is logged and otherwise ignored.
			if (tracker.TryRemove(workBatchReport.WorkBatch.Id, out var _))
			{
				tracker.TryUpdateLastRedirectAt(workBatchReport.WorkBatch.Timestamp);

				if (logger.IsDebugEnabled())
				{
					if (workBatchReport.FailedItems.Any())
					{
						logger.Warning($"[SetFinished] Setting as finished WorkBatch id " +
							$"'{workBatchReport.WorkBatch.Id}'.\n" +
							$"({workBatchReport.SucceededItems.Count()}) Succeeded: " +
							$"{workBatchReport.SucceededItems.FormatAsString()}.\n" +
							$"({workBatchReport.FailedItems.Count()}) Failed: " +
							$"{workBatchReport.FailedItems.FormatAsString()}.");
					}
					else
					{
						logger.Debug($"[SetFinished] Setting as finished WorkBatch id " +
							$"'{workBatchReport.WorkBatch.Id}'.\n" +
							$"({workBatchReport.SucceededItems.Count()}) instances: " +
							$"{workBatchReport.SucceededItems.FormatAsString()}.");
					}
				}
				else if (logger.IsWarningEnabled())
				{
					if (workBatchReport.FailedItems.Any())
					{
						logger.Warning($"[SetFinished] Setting as finished WorkBatch id " +
							$"'{workBatchReport.WorkBatch.Id}'.\n" +
							$"({workBatchReport.SucceededItems.Count()}) Succeeded.\n" +
							$"({workBatchReport.FailedItems.Count()}) Failed: " +
							$"{workBatchReport.FailedItems.FormatAsString()}.");
					}
					else if (logger.IsInformationEnabled())
					{
						logger.Information($"[SetFinished] Setting as finished WorkBatch id " +
							$"'{workBatchReport.WorkBatch.Id}'.\n" +
							$"({workBatchReport.SucceededItems.Count()}) instances.");
					}
				}
			}
			else if (logger.IsWarningEnabled())
			{
				logger.Warning($"[SetFinished] Couldn't find WorkBatch with id " +
					$"'{workBatchReport.WorkBatch.Id}' to set as finished.");
			}
		}
		
		/// <inheritdoc/>
		public void ResumeFromDelay()
		{
			// Serialized with TryWait replacing the source, so Cancel hits the source of the
			// current wait rather than one being swapped out.
			lock (forceTokenLock)
			{
				try
				{
					forceToken.Cancel();
				}
				catch (ObjectDisposedException ode)
				{
					logger.Warning("[ResumeFromDelay] Failed to resume from delay.", ode);
				}
				catch (AggregateException ae)
				{
					logger.Warning("[ResumeFromDelay] Failed to resume from delay.", ae);
				}
			}
		}

		/// <inheritdoc/>
		public void Dispose()
		{
			lock (forceTokenLock)
			{
				forceToken.Dispose();
			}
		}

		/// <summary>
		/// Wait for the configured wait interval unless the cancellationToken interrupts, or a forced GetNext
		/// forces the wait to be over.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token to stop the wait.</param>
		/// <returns>Whether to retry or not.</returns>
		private async Task<bool> TryWait(CancellationToken cancellationToken)
		{
			if (logger.IsInformationEnabled())
			{
				logger.Information($"[TryWait] Waiting for {nextWaitInterval}");
			}

			CancellationTokenSource waitToken;
			lock (forceTokenLock)
			{
				// A fresh source per wait, because a cancelled source stays cancelled; linking it
				// keeps the caller's token able to end the wait too. The previous source is
				// disposed here.
				forceToken.Dispose();
				forceToken = waitToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
			}

			try
			{
				// Cancellation from either ResumeFromDelay or the caller's token ends the delay
				// early and is swallowed; the caller checks its token on the next loop pass.
				await Task.Delay(nextWaitInterval, waitToken.Token);
			}
			catch (TaskCanceledException)
			{
			}

			return true;
		}

		/// <summary>
		/// Adapts <see cref="lastWorkflowInstanceId"/> after running
		/// <see cref="IRedirectDataService.SelectWorkflowInstances(long, DateTime, DateTime, int)"/>.
		/// </summary>
		/// <remarks>
		/// When less workflowInstanceIds are returned than the number we requested, it's
		/// an indicator that there are no more matches on this date. In that case we update
		/// the redirect dates and reset the lastWorkflowInstanceId to 0.
		/// 
		/// When we're getting the max number of workflow instances, we update the
		/// lastWorkflowInstanceId, so we don't query them again.
		/// </remarks>
		/// <param name="workflowInstanceIds">The workflow instance ID list that SelectWorkflowInstances returned.</param>
		/// <param name="pageSize">The page size that was requested.</param>
		/// <param name="newCurrentRedirectDate">The value of <see cref="currentRedirectDate"/> while
		/// running SelectWorkflowInstances.</param>
		private void AdaptSelectWorkflowInstancesParameters(
			IEnumerable<long> workflowInstanceIds,
			int pageSize,
			DateTime newCurrentRedirectDate)
		{
			var numberOfResults = workflowInstanceIds.Count();
			
			// A short page means the window is exhausted: it slides forward, e.g. with page size
			// 100 and 37 results, the old upper bound becomes the new lower bound and the time of
			// this run becomes the new upper bound.
			if (pageSize > numberOfResults)
			{
				lastRedirectDate = currentRedirectDate;
				currentRedirectDate = newCurrentRedirectDate;
				lastWorkflowInstanceId = 0;
			}
			else if (numberOfResults > 0)
			{
				// A full page keeps the same window and continues after the highest id seen, e.g.
				// ids 5..480 move the cursor to 480.
				lastWorkflowInstanceId = workflowInstanceIds.Max();
			}
		}
	}

	internal static class WorkBatchItemsExtensions
	{
		public static string FormatAsString(this WorkBatchItemsCollection items)
		{
			return "[" + string.Join(",", items.Keys) + "]";
		}

		public static string FormatAsString(this IEnumerable<WorkBatchItem> items)
		{
			return "[" + string.Join(",", items.Select(i => i.Key)) + "]";
		}

		public static string FormatAsString(this IEnumerable<FailedWorkBatchItem> items)
		{
			return "[" + string.Join(",", items.Select(i => i.WorkBatchItem.Key)) + "]";
		}
	}
}
