/*
 * Watches one dashboard to refuse edits that would break references and to notify listeners.
 * Observe attaches handlers to the data view columns, filters, KPIs and visuals, to element
 * changes, and to each column present at that moment. Changing handlers throw to stop three kinds
 * of removal: a KPI used by a gauge or tabular visual, a filter used by any visual, or a data
 * column referenced by dimensions, filters or visuals. They also throw to stop hiding a visible
 * column that visuals reference. Changed handlers raise DashboardModified or run callbacks
 * registered through the explicit interface methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Engine;
using SelleZo.Sequence.Process;
using static SelleZo.Sequence.WorkflowSpace;

namespace SelleZo.Sequence.Analytics.Design
{
	internal sealed class DashboardObserver : IDashboardObserver
	{
		/// <summary>
		/// Set by Observe; every handler reads it.
		/// </summary>
		private Dashboard dashboard;

		public event EventHandler DashboardModified;
		
		/// <summary>
		/// Run during a column removal, only after all reference checks pass, with the removed
		/// items.
		/// </summary>
		private List<Action<IList<WorkflowElement>>> dataColumnDeleteObserverActions = new List<Action<IList<WorkflowElement>>>();
		/// <summary>
		/// Run after any column collection change and after a column's Name changes.
		/// </summary>
		private List<Action> dataColumnChangedObserverActions = new List<Action>();

		internal DashboardObserver()
		{
		}

		public void Observe(Dashboard dashboard)
		{
			this.dashboard = dashboard;

			this.dashboard.DataView.Columns.CollectionChanging += new WorkflowElementCollectionChangeEventHandler(OnDataColumnCollectionCollectionChanging);
			this.dashboard.DataView.Columns.CollectionChanged += new WorkflowElementCollectionChangeEventHandler(OnDataColumnCollectionCollectionChanged);

			this.dashboard.Filters.CollectionChanging += new WorkflowElementCollectionChangeEventHandler(OnFiltersCollectionChanging);

			this.dashboard.Kpis.CollectionChanging += new WorkflowElementCollectionChangeEventHandler(OnKpisCollectionChanging);

			this.dashboard.Visuals.CollectionChanged += new WorkflowElementCollectionChangeEventHandler(OnVisualsCollectionChanged);

			// Only columns present at this call get property handlers here.
			foreach (DataColumn dataColumn in this.dashboard.DataView.Columns)
			{
				dataColumn.PropertyChanging += new System.ComponentModel.PropertyChangingEventHandler(OnDataColumnPropertyChanging);
				dataColumn.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnDataColumnPropertyChanged);
			}

			this.dashboard.DashboardElementChanged += new EventHandler<DashboardElementPropertyChangedEventArgs>(OnDashboardElementChanged);
		}

		private void OnVisualsCollectionChanged(object sender, WorkflowElementCollectionChangeEventArgs e)
		{
			OnDashboardModified();
		}

		private void OnDashboardElementChanged(object sender, DashboardElementPropertyChangedEventArgs e)
		{
			OnDashboardModified();
		}

		private void OnDashboardModified()
		{
			if (DashboardModified != null)
			{
				DashboardModified(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Collects the Kpi.ToId of every gauge and tabular visual with a KPI and intersects each
		/// set with the ids of the removed Kpi items. Any overlap throws out of the removal.
		/// Example: a gauge whose Kpi.ToId equals a removed KPI's Id throws. Other actions pass
		/// untouched.
		/// </summary>
		private void OnKpisCollectionChanging(object sender, WorkflowElementCollectionChangeEventArgs e)
		{
			if (e.Action == WorkflowElementCollectionChangeAction.Remove)
			{
				IEnumerable<Guid> visualKpisToBeDeleted = this.dashboard.Visuals
														   .OfType<GaugeVisual>()
														   .Where(g => g.Kpi != null)
														   .Select(k => k.Kpi.ToId);

				IEnumerable<Guid> visualKpisToBeDeleted2 = this.dashboard.Visuals
													  .OfType<TabularVisual>()
													  .Where(g => g.Kpi != null)
													  .Select(k => k.Kpi.ToId);

				if (visualKpisToBeDeleted.Intersect(e.DeletedItems.OfType<Kpi>().Select(k => k.Id)).Count() > 0)
				{
					throw new KpiReferenceExeption(Rs.ExKpiReferenceMessage);
				}

				if (visualKpisToBeDeleted2.Intersect(e.DeletedItems.OfType<Kpi>().Select(k => k.Id)).Count() > 0)
				{
					throw new KpiReferenceExeption(Rs.ExKpiReferenceMessage);
				}
			}
		}

		private void OnFiltersCollectionChanging(object sender, WorkflowElementCollectionChangeEventArgs e)
		{
			if (e.Action == WorkflowElementCollectionChangeAction.Remove)
			{
				// Flattens every visual's filter references into their target ids.
				var visualFilters = this.dashboard.Visuals.SelectMany(v => v.Filters)
														  .Select(f => f.ToId);

				if (visualFilters.Intersect(e.DeletedItems.OfType<Filter>().Select(f => f.Id)).Count() > 0)
				{
					throw new FilterReferencedException(Rs.ExFilterReferenceMessage);
				}
			}
		}
		
		private void OnDataColumnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only renames trigger the change callbacks; other property changes are ignored.
			if (e.PropertyName == "Name")
			{
				foreach (var observerAction in this.dataColumnChangedObserverActions) {
					observerAction();
				}
			}
		}

		private void OnDataColumnPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
		{
			if (e.PropertyName == "Visible")
			{
				var changedDataColumn = sender as DataColumn;

				// Throws only while the column is still visible and visuals reference its id, so
				// making a hidden column visible never throws.
				if (changedDataColumn != null && 
				    changedDataColumn.Visible && 
				    this.dashboard.Visuals.GetReferencedDataColumns().Contains(changedDataColumn.Id))
				{
					throw new DataColumnReferencedException(string.Format(Rs.ExDataColumnVisibleChangeMessage, changedDataColumn.Name));
				}
			}
		}
		
		private void OnDataColumnCollectionCollectionChanged(object sender, WorkflowElementCollectionChangeEventArgs e)
		{
			// Runs for every action, adds as well as removals.
			foreach (var observerAction in this.dataColumnChangedObserverActions) {
				observerAction();
			}
		}
		
		private void OnDataColumnCollectionCollectionChanging(object sender, WorkflowElementCollectionChangeEventArgs e)
		{
			if (e.Action == WorkflowElementCollectionChangeAction.Remove)
			{
				// Cast is lazy and throws InvalidCastException on enumeration if a removed item is
				// not a DataColumn.
				var columnsToBeDeleted = e.DeletedItems.Cast<DataColumn>();

				var dimensionReferences = this.dashboard.Dimensions.GetReferencedDataColumns()
															       .Intersect(columnsToBeDeleted.Select(dc => dc.Id));
				
				var filterReferences = this.dashboard.Filters.GetReferencedDataColumns()
												      	     .Intersect(columnsToBeDeleted.Select(dc => dc.Id));

				var sectionReferences = this.dashboard.Visuals.GetReferencedDataColumns()
				                                              .Intersect(columnsToBeDeleted.Select(dc => dc.Id));

				if (dimensionReferences.Count() > 0 || filterReferences.Count() > 0 || sectionReferences.Count() > 0)
				{
					// The message names the first removed column.
					throw new DataColumnReferencedException(string.Format(Rs.ExDataColumnRemoveMessage, columnsToBeDeleted.ElementAt(0).Name));
				}
				
				foreach (var observerAction in this.dataColumnDeleteObserverActions) {
					observerAction(e.DeletedItems);
				}
			}
		}
		
		/// <summary>
		/// Registrations are appended; a duplicate runs once per registration.
		/// </summary>
		void IDashboardObserver.SubscribeToDataColumnsDeletion(Action<IList<WorkflowElement>> action)
		{
			this.dataColumnDeleteObserverActions.Add(action);
		}

		void IDashboardObserver.SubscribeToDataColumnsChanged(Action action)
		{
			this.dataColumnChangedObserverActions.Add(action);
		}
		
		void IDashboardObserver.UnObserve()
		{
		}
	}
}
