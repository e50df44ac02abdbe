using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Diagnostics
{
	/// <summary>
	/// The engine's workflow debugging service. Break points are set on the links of a workflow
	/// and attached, by id, to the instances being debugged, where they can be switched on and
	/// off; they live as long as the engine. Attaching a debugger puts the instance in debug mode
	/// in the store (the debug data provider of the "persistence" section); continuing redirects
	/// the instance through the execution service. A run stops before a link that holds an
	/// enabled break point attached to it: the link is not followed, so its source keeps the
	/// link's redirect mode and the redirect that Continue makes follows it.
	/// </summary>
	public sealed class WorkflowDebuggingService : WorkflowEngineService, IWorkflowDebuggingService
	{
		readonly object syncRoot = new object();
		readonly List<TemplateBreakPoint> templateBreakPoints = new List<TemplateBreakPoint>();
		readonly List<InstanceBreakPoint> instanceBreakPoints = new List<InstanceBreakPoint>();
		int lastBreakPointId;

		protected internal override void OnStarted()
		{
			var execution = GetService<IWorkflowExecutionService>();
			if (execution != null)
			{
				execution.WorkflowInstanceExecuting += OnWorkflowInstanceExecuting;
			}
			base.OnStarted();
		}

		void OnWorkflowInstanceExecuting(object sender, WorkflowInstanceEventArgs e)
		{
			e.WorkflowInstance.Redirecting -= OnRedirecting;
			e.WorkflowInstance.Redirecting += OnRedirecting;
		}

		void OnRedirecting(object sender, WorkflowInstanceRedirectingEventArgs e)
		{
			long workflowInstanceId = ((WorkflowInstance)sender).Id;
			lock (this.syncRoot)
			{
				if (this.instanceBreakPoints.Any(b => b.WorkflowInstanceId == workflowInstanceId && b.LinkId == e.Link.Id && b.Enabled))
				{
					e.Cancel = true;
				}
			}
		}

		public IEnumerable<TemplateBreakPoint> GetBreakPoints(Guid workflowId)
		{
			lock (this.syncRoot)
			{
				return this.templateBreakPoints.Where(b => b.WorkflowId == workflowId).ToList();
			}
		}

		public IEnumerable<InstanceBreakPoint> GetBreakPoints(long workflowInstanceId)
		{
			lock (this.syncRoot)
			{
				return this.instanceBreakPoints.Where(b => b.WorkflowInstanceId == workflowInstanceId).ToList();
			}
		}

		/// <summary>
		/// The break point of the link, made for the current user when the link has none yet.
		/// </summary>
		public BreakPoint SetBreakPoint(Guid workflowId, Guid linkId)
		{
			lock (this.syncRoot)
			{
				TemplateBreakPoint breakPoint = this.templateBreakPoints.FirstOrDefault(b => b.WorkflowId == workflowId && b.LinkId == linkId);
				if (breakPoint == null)
				{
					breakPoint = new TemplateBreakPoint
					{
						Id = ++this.lastBreakPointId,
						WorkflowId = workflowId,
						LinkId = linkId,
						UserId = Engine.GetCurrentUserWithCheck().UserId
					};
					this.templateBreakPoints.Add(breakPoint);
				}
				return breakPoint;
			}
		}

		public void AttachWorkflowInstanceBreakPoint(long workflowInstanceId, int userId, int breakPointId)
		{
			lock (this.syncRoot)
			{
				TemplateBreakPoint template = this.templateBreakPoints.FirstOrDefault(b => b.Id == breakPointId);
				if (template == null)
				{
					throw new ArgumentException(string.Format("No break point {0} is set.", breakPointId), "breakPointId");
				}

				if (!this.instanceBreakPoints.Any(b => b.WorkflowInstanceId == workflowInstanceId && b.Id == breakPointId))
				{
					this.instanceBreakPoints.Add(new InstanceBreakPoint
					{
						Id = breakPointId,
						LinkId = template.LinkId,
						UserId = userId,
						WorkflowInstanceId = workflowInstanceId,
						Enabled = true
					});
				}
			}
		}

		public void RemoveAllBreakPoints(Guid workflowId)
		{
			lock (this.syncRoot)
			{
				foreach (TemplateBreakPoint breakPoint in this.templateBreakPoints.Where(b => b.WorkflowId == workflowId).ToList())
				{
					Remove(breakPoint);
				}
			}
		}

		public void RemoveBreakPoint(Guid workflowId, Guid linkId)
		{
			lock (this.syncRoot)
			{
				foreach (TemplateBreakPoint breakPoint in this.templateBreakPoints.Where(b => b.WorkflowId == workflowId && b.LinkId == linkId).ToList())
				{
					Remove(breakPoint);
				}
			}
		}

		public void RemoveBreakPoint(int breakPointId)
		{
			lock (this.syncRoot)
			{
				this.instanceBreakPoints.RemoveAll(b => b.Id == breakPointId);
			}
		}

		/// <summary>
		/// A break point of a workflow goes together with its attachments to instances.
		/// </summary>
		void Remove(TemplateBreakPoint breakPoint)
		{
			this.templateBreakPoints.Remove(breakPoint);
			this.instanceBreakPoints.RemoveAll(b => b.Id == breakPoint.Id);
		}

		public void EnableAllBreakPoints(long workflowInstanceId)
		{
			SetEnabled(workflowInstanceId, b => true, true);
		}

		public void EnableBreakPoint(long workflowInstanceId, Guid linkId)
		{
			SetEnabled(workflowInstanceId, b => b.LinkId == linkId, true);
		}

		public void EnableBreakPoint(long workflowInstanceId, int breakPointId)
		{
			SetEnabled(workflowInstanceId, b => b.Id == breakPointId, true);
		}

		public void DisableAllBreakPoints(long workflowInstanceId)
		{
			SetEnabled(workflowInstanceId, b => true, false);
		}

		public void DisableBreakPoint(long workflowInstanceId, Guid linkId)
		{
			SetEnabled(workflowInstanceId, b => b.LinkId == linkId, false);
		}

		public void DisableBreakPoint(long workflowInstanceId, int breakPointId)
		{
			SetEnabled(workflowInstanceId, b => b.Id == breakPointId, false);
		}

		void SetEnabled(long workflowInstanceId, Func<InstanceBreakPoint, bool> match, bool enabled)
		{
			lock (this.syncRoot)
			{
				foreach (InstanceBreakPoint breakPoint in this.instanceBreakPoints.Where(b => b.WorkflowInstanceId == workflowInstanceId && match(b)))
				{
					breakPoint.Enabled = enabled;
				}
			}
		}

		/// <summary>
		/// Lets the paused instance go on: it is redirected.
		/// </summary>
		public void Continue(long workflowInstanceId)
		{
			Engine.GetServiceWithCheck<IWorkflowExecutionService>().RedirectWorkflowInstance(workflowInstanceId);
		}

		/// <summary>
		/// Goes on past the break point of the link, which is switched off for the instance.
		/// </summary>
		public void Continue(long workflowInstanceId, Guid linkId)
		{
			DisableBreakPoint(workflowInstanceId, linkId);
			Continue(workflowInstanceId);
		}

		public void Continue(long workflowInstanceId, int breakPointId)
		{
			DisableBreakPoint(workflowInstanceId, breakPointId);
			Continue(workflowInstanceId);
		}

		public void AttachDebugger(long workflowInstanceId)
		{
			Engine.GetDataProviderWithCheck<IWorkflowDebugDataProvider>().UpdateDebugMode(workflowInstanceId, true);
		}

		/// <summary>
		/// The instance leaves debug mode and loses its attached break points.
		/// </summary>
		public void DetachDebugger(long workflowInstanceId)
		{
			Engine.GetDataProviderWithCheck<IWorkflowDebugDataProvider>().UpdateDebugMode(workflowInstanceId, false);

			lock (this.syncRoot)
			{
				this.instanceBreakPoints.RemoveAll(b => b.WorkflowInstanceId == workflowInstanceId);
			}
		}

		/// <summary>
		/// The most recently started instance of the workflow, or null.
		/// </summary>
		public WorkflowInstance GetLastWorkflowInstance(Guid workflowId)
		{
			var arguments = new WorkflowInstanceSelectArguments();
			arguments.WorkflowId = workflowId;

			return Engine.GetServiceWithCheck<IWorkflowExecutionService>().SelectWorkflowInstance(arguments)
				.OrderByDescending(i => i.Id).FirstOrDefault();
		}
	}
}
