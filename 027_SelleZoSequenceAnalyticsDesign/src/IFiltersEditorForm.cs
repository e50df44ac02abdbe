/*
 * Filters editor form contract: filter ids, rebinding the filters grid, and selecting a filter by
 * id.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IFiltersEditorForm : IDashboardItemForm
    {
        IList<Guid> FiltersId { get; }
        void RebindFiltersGrid();
        void SelectFilter(Guid filterId);
    }
}
