using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.DataStreams.Runtime
{
	/// <summary>
	/// The dashboards of the engine's data streams (the portal's data stream selector), read through
	/// the data stream runtime's definition service: one row per dashboard of each loaded data stream,
	/// holding ContainerName, DataStreamId, DataStreamName, DataStreamAlias, DashboardName and
	/// DashboardId; ordered by DashboardName unless the settings say otherwise. A host lists it under
	/// sequence.engine/services beside the data stream runtime.
	/// </summary>
	public class DataStreamDashboardsViewService : WorkflowEngineService, IDataStreamDashboardsViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new ViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			var rows = new List<Dictionary<string, object>>();
			foreach (DataStream dataStream in Engine.GetServiceWithCheck<IDataStreamDefinitionService>().DataStreams)
			{
				foreach (Dashboard dashboard in dataStream.Dashboards)
				{
					rows.Add(new Dictionary<string, object>
					{
						{ "ContainerName", dataStream.Container },
						{ "DataStreamId", dataStream.Id },
						{ "DataStreamName", dataStream.Name },
						{ "DataStreamAlias", dataStream.Alias },
						{ "DashboardName", dashboard.Name },
						{ "DashboardId", dashboard.Id }
					});
				}
			}

			return ViewRows.Page(rows, settings, "DashboardName", ListSortDirection.Ascending);
		}
	}
}
