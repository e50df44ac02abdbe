/*
 * Keeps the editor's working list of dashboard filters and lets the attached form add, rename and
 * delete entries. New filters get the next free "FilterN" name and are selected in the form right
 * away. After a delete, the form's grid is rebound and a neighbouring filter is selected. SaveTo
 * copies the working list into a target dashboard. A handler subscribed in the constructor blocks
 * the deletion of any data column that a filter still references, by throwing.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SelleZo.Sequence.Analytics;
    using SelleZo.Sequence.Analytics.Designer;
    using SelleZo.Sequence.Analytics.Designer.ReportingStudio;
    using SelleZo.Sequence.Design;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence;

    internal sealed class FiltersEditor : DashboardFeatureEditor
    {
        private IFiltersEditorForm form;

        public FiltersEditor(IFiltersEditorForm form)
            : base(form)
        {
            this.form = form;

            // The handler is registered only here, so every column deletion seen by this observer
            // is checked for as long as the editor stays subscribed.
            IDashboardObserver observer = (IDashboardObserver)form.GetService(typeof(IDashboardObserver));
            observer.SubscribeToDataColumnsDeletion(OnColumnsCollectionChanging);
        }

        public override void SaveTo(Dashboard dashboard)
        {
            // Dashboard with a capital D is the editor's working copy. The parameter is cleared
            // first so that it ends up holding exactly the working filter instances, in the same
            // order.
            dashboard.Filters.Clear();
            foreach (Filter filter in Dashboard.Filters)
            {
                dashboard.Filters.Add(filter);
            }
        }

        internal Guid AddFilter()
        {
            Filter filter;
            filter = new Filter();
            int filterIndex = 0;
            // Calculate index for the new filter
            if (Dashboard.Filters.Count > 0)
            {
                // The "filter" prefix is matched without regard to case. The rest of the name must
                // parse as an int, or it counts as 0. For example, with Filter1, Filter3 and
                // FilterX, the maximum is 3 and the new name is Filter4.
                var filters = Dashboard.Filters.Where(f => f.Name.ToLower().StartsWith("filter"));
                if (filters.Any())
                {
                    filterIndex = filters.Select(f =>
                    {
                        int fi;
                        if (!int.TryParse(f.Name.ToLower().Substring("filter".Length), out fi))
                            fi = 0;
                        return fi;
                    }).Max();
                }
            }

            // When no names match, filterIndex stays 0 and the first name becomes Filter1.
            filter.Name = string.Format("Filter{0}", ++filterIndex);

            Dashboard.Filters.Add(filter);

            form.RebindFiltersGrid();
            form.SelectFilter(filter.Id);

            return filter.Id;
        }

        internal void UpdateFilterName(Guid filterId, string filterName)
        {
            Filter filter = Dashboard.Filters.Single(f => f.Id.Equals(filterId));
            filter.Name = filterName;
        }

        internal void DeleteFilter(Guid filterId, Guid? selectedFilterId)
        {
            Filter filter = Dashboard.Filters.Single(f => f.Id.Equals(filterId));
            // The position is read before the removal, because afterwards the id is gone from
            // FiltersId.
            int indexOfFilter = form.FiltersId.IndexOf(filterId);

            try
            {
                Dashboard.Filters.Remove(filter);

                form.RebindFiltersGrid();

                // A new selection is made only when the deleted filter was the selected one. If
                // the count is still above the old position, the filter that moved into that
                // position is chosen; otherwise the previous one is. For example, deleting C from
                // A,B,C (position 2, two left) selects B, and deleting A (position 0) selects B.
                if (null != selectedFilterId && selectedFilterId.Equals(filterId) && form.FiltersId.Count > 0)
                {
                    Guid toSelectFilterId;
                    if (form.FiltersId.Count > indexOfFilter)
                    {
                        toSelectFilterId = form.FiltersId[indexOfFilter == form.FiltersId.Count ? indexOfFilter - 1 : indexOfFilter];
                    }
                    else
                    {
                        toSelectFilterId = form.FiltersId[indexOfFilter == 0 ? indexOfFilter : indexOfFilter - 1];
                    }
                    form.SelectFilter(toSelectFilterId);
                }
                else if (form.FiltersId.Count == 0)
                {
                    // With no filters left, the empty Guid clears the selection.
                    form.SelectFilter(Guid.Empty);
                }
            }
            catch (FilterReferencedException ex)
            {
                IUIService uiService = (IUIService)form.GetService(typeof(IUIService));
                uiService.ShowMessage(ex.Message);
            }
        }

        private void OnColumnsCollectionChanging(IList<WorkflowElement> workflowElements)
        {
            // Each element is treated as a DataColumn, and only the Ids are compared with the
            // columns that the filters reference.
            IEnumerable<Guid> removedColumns = workflowElements.Cast<DataColumn>().Select(dc => dc.Id);

            if (Dashboard.Filters.GetReferencedDataColumns()
                                    .Any(d => removedColumns.Contains(d)))
            {
                // Throwing here is how the deletion is refused. The exception leaves this handler
                // and goes back to whoever raised the notification.
                throw new DataColumnReferencedException(
                "The column being deleted is currently in use");
            }
        }
    }
}
