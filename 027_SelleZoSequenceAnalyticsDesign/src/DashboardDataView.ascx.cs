/*
 * Creates, deletes, lists and looks up dashboards kept in one workflow space's dashboard
 * extension, using the workflow engine taken from the HTTP module when the manager is built. Reads
 * go through a lazily loaded, cached copy of the space. Each change requests an edit context from
 * the design service, edits the context's root space and submits it. The cache is then cleared so
 * that the next read loads the space again with the change in it.
 */
using System;
using System.Web.UI;
using System.Linq;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Analytics.Design
{

	internal sealed class DashboardManager : IDashboardManager
	{
		private SelleZo.Sequence.Runtime.IWorkflowEngine engine;
		private Guid workflowSpaceId;
		private WorkflowSpace workflowSpace;

		/// <summary>
		/// Loads the space through the definition service on first use and caches it; while the
		/// field is still null, each access tries the lookup again.
		/// </summary>
		private WorkflowSpace WorkflowSpace
		{
			get
			{
				if (workflowSpace == null)
				{
					engine.GetService<SelleZo.Sequence.Runtime.IWorkflowDefinitionService>().TryGetWorkflowSpace(workflowSpaceId, out workflowSpace);
				}
				return workflowSpace;
			}
		}

		internal DashboardManager(Guid workflowSpaceId)
		{
			this.workflowSpaceId = workflowSpaceId;
			engine = Sequence.Web.WorkflowEngineHttpModule.Engine;
		}

		Guid IDashboardManager.CreateDashboard(string name)
		{
			Dashboard dashboard;
			using (SelleZo.Sequence.Runtime.WorkflowEditContext context = engine.GetService<SelleZo.Sequence.Runtime.IWorkflowDesignService>().RequestEditContext(WorkflowSpace))
			{
				// Edits go to the context's root element, not to the cached space, so the cached
				// copy stays unchanged until it is reloaded.
				WorkflowSpace space = (WorkflowSpace)context.RootWorkflowElement;

				dashboard = new Dashboard() { Name = name };

				space.Extensions.Find<IWorkflowSpaceDashboardExtension>().Dashboards.Add(dashboard);
				context.SubmitChanges();
			}

			// Dropping the cache makes the next WorkflowSpace access load the space with the new
			// dashboard in it.
			workflowSpace = null;
			return dashboard.Id;
		}


		public void DeleteDashboard(Guid dashboardId)
		{
			using (SelleZo.Sequence.Runtime.WorkflowEditContext context = engine.GetService<SelleZo.Sequence.Runtime.IWorkflowDesignService>().RequestEditContext(WorkflowSpace))
			{
				WorkflowSpace space = (WorkflowSpace)context.RootWorkflowElement;

				var extension = space.Extensions.Find<IWorkflowSpaceDashboardExtension>();
				// First throws when no dashboard has this id, so nothing is removed or submitted
				// in that case.
				var report = extension.Dashboards.First(r => r.Id == dashboardId);

				extension.Dashboards.Remove(report);
				context.SubmitChanges();

			}

			workflowSpace = null;
		}


		public System.Collections.Generic.IEnumerable<Dashboard> GetDashboards()
		{
			return WorkflowSpace.Extensions.Find<IWorkflowSpaceDashboardExtension>().Dashboards;
		}


		Dashboard IDashboardManager.GetDashboard(Guid dashabordId)
		{
			// Returns null when no dashboard has the id and throws when more than one does.
			return WorkflowSpace.Extensions.Find<IWorkflowSpaceDashboardExtension>().Dashboards.SingleOrDefault(d => d.Id == dashabordId);
		}


		byte[] IDashboardManager.ExportDashboard(Guid dashboardId)
		{
			return null;
		}


		void IDashboardManager.ImportDashboard(string packagePath)
		{
		}


		void IDashboardManager.Publish(Dashboard dashboard)
		{

		}
	}

}
