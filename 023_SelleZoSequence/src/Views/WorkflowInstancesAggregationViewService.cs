using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// The summary of the processes the current user started (the portal's "processes I started"):
	/// the user's running workflow instances that the user created, read through the engine's
	/// instances view (IWorkflowInstancesViewService, view type Creator, state Open), one row per
	/// process: WorkflowSpaceId, WorkflowName, Count (the running instances) and LastStarted (the
	/// newest one's creation time); ordered by name unless the settings say otherwise. A host lists
	/// it under sequence.engine/services beside the instances view.
	/// </summary>
	public class WorkflowInstancesAggregationViewService : WorkflowEngineService, IWorkflowInstancesAggregationViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new ViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			return Aggregate(Engine, WorkflowInstancesViewType.Creator, settings);
		}

		/// <summary>
		/// The running instances of the view type, counted per process; the owner's summary reads
		/// the same way.
		/// </summary>
		internal static ObjectDataReader Aggregate(IWorkflowEngine engine, WorkflowInstancesViewType viewType, ViewSettings settings)
		{
			var view = engine.GetServiceWithCheck<IWorkflowInstancesViewService>();
			var instances = view.CreateViewSettings() as WorkflowInstancesViewSettings ?? new WorkflowInstancesViewSettings();
			instances.ViewType = viewType;
			instances.WorkflowInstanceState = WorkflowInstanceViewStatus.Open;
			instances.PageSize = 0;

			List<Dictionary<string, object>> rows;
			using (ObjectDataReader reader = view.GetView(instances))
			{
				rows = ViewRows.PerProcess(reader, (row, record, first) =>
				{
					if (first || ViewValueComparer.Default.Compare(record["CreatedAt"], row["LastStarted"]) > 0)
						row["LastStarted"] = record["CreatedAt"];
				});
			}

			return ViewRows.Page(rows, settings, "WorkflowName", ListSortDirection.Ascending);
		}
	}
}
