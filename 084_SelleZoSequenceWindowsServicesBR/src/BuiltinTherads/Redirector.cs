using System;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Events;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Redirects this instance's share of the workflow instances that are due, page by page, from
	/// the last redirect date of this service instance up to the start of the pass; the date is
	/// stored after each pass. Another instance leaving moves the date back (Stop, LastRedirectDate,
	/// Resume), so its share is caught up on the next pass.
	/// </summary>
	public class Redirector : IRedirector, IRedirectorAdvanced, IRedirectorInternal
	{
		private readonly Guid instanceId;
		private volatile bool started;
		private volatile bool stopped;
		private DateTime? lastRedirectDate;

		public Redirector(IWorkflowEngine engine, Guid instanceId)
		{
			this.instanceId = instanceId;
		}

		public event WorkflowEngineEventHandler BeforeRedirect;

		public event WorkflowEngineEventHandler AfterRedirect;

		public bool Started
		{
			get { return started; }
		}

		public DateTime LastRedirectDate
		{
			get { return lastRedirectDate.GetValueOrDefault(); }
			set { lastRedirectDate = value; }
		}

		public void Stop()
		{
			stopped = true;
		}

		public void Resume()
		{
			stopped = false;
		}

		bool IRedirectorInternal.CheckIfRedirectJobIsEnabled(IWorkflowEngine engine)
		{
			var provider = engine.GetDataProvider<IRedirectDataProvider>() as IRedirectDataProviderInternal;
			return provider != null && provider.CheckIfRedirectJobIsEnabled();
		}

		public void RedirectWorkflows(IWorkflowEngine engine, int numOfServices, int modValue, int pageSize, ref bool bAbort)
		{
			started = true;
			try
			{
				var provider = engine.GetDataProviderWithCheck<IRedirectDataProvider>();
				var executionService = engine.GetServiceWithCheck<IWorkflowExecutionService>();
				DateTime currentRedirectDate = DateTime.UtcNow;
				// The stored date of this instance is read on the first pass (and again after a
				// failed one), so a database that is down at start-up does not end the thread.
				if (!lastRedirectDate.HasValue)
				{
					lastRedirectDate = provider.GetLastRedirectAt(instanceId);
				}

				long lastWorkflowInstanceId = 0;
				int count;

				do
				{
					count = 0;
					foreach (long workflowInstanceId in provider.SelectWorkflowInstances(numOfServices, modValue, pageSize, lastWorkflowInstanceId, lastRedirectDate.Value, currentRedirectDate))
					{
						if (bAbort || stopped)
						{
							return;
						}

						count++;
						lastWorkflowInstanceId = workflowInstanceId;
						try
						{
							WorkflowInstance workflowInstance = executionService.GetWorkflowInstance(workflowInstanceId);
							var args = new WorkflowInstanceEventArgs(workflowInstance);
							BeforeRedirect?.Invoke(this, args);
							executionService.RedirectWorkflowInstance(workflowInstance);
							AfterRedirect?.Invoke(this, args);
						}
						catch (Exception ex)
						{
							string errMsg = string.Format("SEQUENCE Background Runtime Service.\nRedirecting workflows. Failed to redirect workflow instance {0}.", workflowInstanceId);
							DiagnosticUtility.Runtime.TraceException(errMsg, ex);
							DiagnosticUtility.EventLog.LogError(errMsg, ex);
						}
					}
				}
				while (pageSize > 0 && count == pageSize);

				lastRedirectDate = currentRedirectDate;
				provider.UpdateLastRedirectAt(instanceId, currentRedirectDate);
			}
			finally
			{
				started = false;
			}
		}
	}
}
