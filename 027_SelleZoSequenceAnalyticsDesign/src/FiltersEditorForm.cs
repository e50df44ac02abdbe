namespace SelleZo.Sequence.Analytics.Design
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Rad.Web.UI;

    /// <summary>
    /// The filters page of the dashboard editor: the grid of the dashboard's filters and the
    /// conditions editor of the selected one.
    /// </summary>
    public class FiltersEditorForm : DashboardFeatureEditorFormBase, IFiltersEditorForm
    {
        FiltersEditor editor;

        protected RadGrid FiltersGrid;

        protected FilterConditionsEditor FilterConditionsEditor;

        public override void SaveTo(Dashboard component)
        {
            editor.SaveTo(component);
        }

        protected override void OnLoad(EventArgs e)
        {
            editor = new FiltersEditor(this);
        }

        IList<Guid> IFiltersEditorForm.FiltersId
        {
            get { return Dashboard.Filters.Select(f => f.Id).ToList(); }
        }

        void IFiltersEditorForm.RebindFiltersGrid()
        {
            FiltersGrid.Rebind();
        }

        void IFiltersEditorForm.SelectFilter(Guid filterId)
        {
            FilterConditionsEditor.Filter = Dashboard.Filters.SingleOrDefault(f => f.Id == filterId);
        }
    }
}
