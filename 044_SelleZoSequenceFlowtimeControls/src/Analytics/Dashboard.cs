using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Analytics
{
	/// <summary>
	/// An analytics dashboard of a workflow space: its data model and the dimensions (filters)
	/// its visuals are sliced by. The dimensions panel reads them to list the values a user picks.
	/// </summary>
	[Serializable]
	public class Dashboard : WorkflowElement
	{
		public Guid Id
		{
			get { return Get<Guid>("Id"); }
			set { Set("Id", value); }
		}

		public string Name
		{
			get { return Get<string>("Name"); }
			set { Set("Name", value); }
		}

		/// <summary>The data model the dashboard's queries run against.</summary>
		public DataModel DataModel
		{
			get { return Get<DataModel>("DataModel"); }
			set { Set("DataModel", value); }
		}

		public List<Dimension> Dimensions
		{
			get { return GetOrCreate<List<Dimension>>("Dimensions", () => new List<Dimension>()); }
		}
	}

	/// <summary>A dimension of a dashboard: a report parameter the user can filter by.</summary>
	[Serializable]
	public abstract class Dimension
	{
		public Guid Id { get; set; }

		public string Name { get; set; }
	}

	/// <summary>A dimension whose values come from a query of the dashboard's data model.</summary>
	[Serializable]
	public class DataSourceDimension : Dimension
	{
		public string QueryName { get; set; }

		public string DataTextField { get; set; }

		public string DataValueField { get; set; }
	}

	/// <summary>The dashboards a workflow space holds.</summary>
	[WorkflowElementExtension("3d0f6c52-8a1e-4b7d-9c25-61e4a0b8f7d3", DisplayName = "Dashboards")]
	public sealed class WorkflowSpaceDashboardExtension : WorkflowElementExtension<WorkflowSpace>
	{
		public List<Dashboard> Dashboards
		{
			get { return GetOrCreate<List<Dashboard>>("Dashboards", () => new List<Dashboard>()); }
		}
	}
}
