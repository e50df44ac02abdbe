namespace SelleZo.Sequence.Analytics.Design
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Rad.Web.UI;

    /// <summary>
    /// The KPIs page of the dashboard editor: the grid of the dashboard's KPIs and the ranges
    /// editor of the selected one.
    /// </summary>
    public class KpiEditorForm : DashboardFeatureEditorFormBase, IKpiEditorForm
    {
        KpiEditor editor;

        protected RadGrid KpisGrid;

        protected KpiRangeEditorForm KpiRangeEditorForm;

        public override void SaveTo(Dashboard component)
        {
            editor.SaveTo(component);
        }

        protected override void OnLoad(EventArgs e)
        {
            editor = new KpiEditor(this);
        }

        IList<Guid> IKpiEditorForm.Items
        {
            get { return Dashboard.Kpis.Select(k => k.Id).ToList(); }
        }

        void IKpiEditorForm.Rebind()
        {
            KpisGrid.Rebind();
        }

        void IKpiEditorForm.SelectKpi(Guid kpiId)
        {
            KpiRangeEditorForm.CurrentKpi = Dashboard.Kpis.SingleOrDefault(k => k.Id == kpiId);
        }
    }
}
