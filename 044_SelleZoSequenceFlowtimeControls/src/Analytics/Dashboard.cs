using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Analytics
{
	/// <summary>
	/// An analytics dashboard of a workflow space: its data model, the data view whose columns its
	/// visuals, filters, KPIs and dimensions (filters) refer to. The dimensions panel reads the
	/// dimensions to list the values a user picks; the dashboard designer (027) edits the rest.
	/// </summary>
	[Serializable]
	[Designer("SelleZo.Sequence.Analytics.Design.DashboardWebDesigner, SelleZo.Sequence.Analytics.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebDesigner))]
	public class Dashboard : WorkflowElement
	{
		/// <summary>Raised when a property of any element under the dashboard changes.</summary>
		[field: NonSerialized]
		public event EventHandler<DashboardElementPropertyChangedEventArgs> DashboardElementChanged;

		public Dashboard()
		{
			Id = Guid.NewGuid();
		}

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

		/// <summary>The data model the dashboard's queries run against (its own entity data model, which the designer's data model wizard fills).</summary>
		public DataModel DataModel
		{
			get { return GetOrCreate<DataModel>("DataModel", () => new SelleZo.Sequence.Data.EntityDataModel()); }
			set { Set("DataModel", value); }
		}

		/// <summary>The columns of the dashboard's data, named by its data model's query.</summary>
		public DataView DataView
		{
			get { return GetOrCreate<DataView>("DataView", () => new DataView()); }
		}

		public DimensionCollection Dimensions
		{
			get { return GetOrCreate<DimensionCollection>("Dimensions"); }
		}

		public FilterCollection Filters
		{
			get { return GetOrCreate<FilterCollection>("Filters"); }
		}

		public KpiCollection Kpis
		{
			get { return GetOrCreate<KpiCollection>("Kpis"); }
		}

		public VisualCollection Visuals
		{
			get { return GetOrCreate<VisualCollection>("Visuals"); }
		}

		/// <summary>A deep copy of the dashboard, as the designer stores it.</summary>
		public WorkflowElement Clone()
		{
			return Clone(true);
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
			NotifyElementChanged(this, propertyName);
		}

		internal void NotifyElementChanged(WorkflowElement element, string propertyName)
		{
			if (DashboardElementChanged != null)
			{
				DashboardElementChanged(this, new DashboardElementPropertyChangedEventArgs(element, propertyName));
			}
		}
	}

	/// <summary>A property of an element of a dashboard has changed.</summary>
	public class DashboardElementPropertyChangedEventArgs : PropertyChangedEventArgs
	{
		public DashboardElementPropertyChangedEventArgs(WorkflowElement element, string propertyName)
			: base(propertyName)
		{
			Element = element;
		}

		public WorkflowElement Element { get; private set; }
	}

	/// <summary>
	/// Base of the elements of a dashboard: it tells its listeners and its dashboard when one of its
	/// values changes.
	/// </summary>
	[Serializable]
	public abstract class DashboardElement : WorkflowElement, INotifyPropertyChanging, INotifyPropertyChanged
	{
		[field: NonSerialized]
		public event PropertyChangingEventHandler PropertyChanging;

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>A deep copy of the element.</summary>
		public WorkflowElement Clone()
		{
			return Clone(true);
		}

		/// <summary>The dashboard the element is under, or null while it stands alone.</summary>
		protected internal Dashboard Dashboard
		{
			get
			{
				WorkflowElement element = Parent;
				while (element != null && !(element is Dashboard))
				{
					element = element.Parent;
				}
				return (Dashboard)element;
			}
		}

		protected override void OnPropertyChanging(string propertyName)
		{
			base.OnPropertyChanging(propertyName);
			if (PropertyChanging != null)
			{
				PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
			}
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
			Dashboard dashboard = Dashboard;
			if (dashboard != null)
			{
				dashboard.NotifyElementChanged(this, propertyName);
			}
		}
	}

	/// <summary>The columns a dashboard's data gives.</summary>
	[Serializable]
	public class DataView : DashboardElement
	{
		public DataColumnCollection Columns
		{
			get { return GetOrCreate<DataColumnCollection>("Columns"); }
		}
	}

	/// <summary>A dimension of a dashboard: a report parameter the user can filter by.</summary>
	[Serializable]
	public abstract class Dimension : DashboardElement
	{
		protected Dimension()
		{
			Id = Guid.NewGuid();
		}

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

		public string Caption
		{
			get { return Get<string>("Caption"); }
			set { Set("Caption", value); }
		}

		/// <summary>How the column is compared with the values the user picks.</summary>
		public ComparisonOperator Operator
		{
			get { return Get<ComparisonOperator>("Operator", ComparisonOperator.IsEqualTo); }
			set { Set("Operator", value); }
		}

		/// <summary>The column the dimension filters.</summary>
		public DataColumnReference DataColumnReference
		{
			get { return Get<DataColumnReference>("DataColumnReference"); }
			set { Set("DataColumnReference", value); }
		}
	}

	/// <summary>A dimension whose values the user types.</summary>
	[Serializable]
	public class ExplicitDimension : Dimension
	{
	}

	/// <summary>A dimension whose values come from a query of the dashboard's data model.</summary>
	[Serializable]
	public class DataSourceDimension : Dimension
	{
		public string QueryName
		{
			get { return Get<string>("QueryName"); }
			set { Set("QueryName", value); }
		}

		public string DataTextField
		{
			get { return Get<string>("DataTextField"); }
			set { Set("DataTextField", value); }
		}

		public string DataValueField
		{
			get { return Get<string>("DataValueField"); }
			set { Set("DataValueField", value); }
		}
	}

	/// <summary>The dashboards of a workflow space, as the dashboard designer finds them among the space's extensions.</summary>
	public interface IWorkflowSpaceDashboardExtension : IWorkflowElementExtension
	{
		DashboardCollection Dashboards { get; }
	}

	/// <summary>The dashboards of a workflow space: adding or removing one in an edit context modifies the space, which is saved with them.</summary>
	[Serializable]
	public sealed class DashboardCollection : WorkflowElementCollection<Dashboard>
	{
		public DashboardCollection(string qualifiedName, WorkflowElement owner) : base(qualifiedName, owner) { }
		private DashboardCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>The dashboards a workflow space holds.</summary>
	[WorkflowElementExtension("3d0f6c52-8a1e-4b7d-9c25-61e4a0b8f7d3", DisplayName = "Dashboards")]
	public sealed class WorkflowSpaceDashboardExtension : WorkflowElementExtension<WorkflowSpace>, IWorkflowSpaceDashboardExtension
	{
		public DashboardCollection Dashboards
		{
			get { return GetOrCreate<DashboardCollection>("Dashboards"); }
		}
	}
}
