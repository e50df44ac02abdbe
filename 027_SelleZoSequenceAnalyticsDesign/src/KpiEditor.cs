/*
 * Keeps the editor's working list of dashboard KPIs and adds, renames and deletes entries in it.
 * New KPIs get the next free "KPIN" name. After a delete, the form is rebound and a neighbouring
 * KPI is selected when the deleted one was selected. SaveTo copies the working list into a target
 * dashboard.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    using System;
    using System.Linq;
    using SelleZo.Sequence.Analytics;
    using SelleZo.Sequence.Analytics.Designer;
    using SelleZo.Sequence.Analytics.Designer.ReportingStudio;
    using SelleZo.Sequence.Design;
    using SelleZo.Sequence.Design.Web;
        
    internal sealed class KpiEditor : DashboardFeatureEditor
    {
        private IKpiEditorForm form;

        public KpiEditor(IKpiEditorForm kpiForm)
            : base(kpiForm)
        {
            this.form = kpiForm;
        }

        public override void SaveTo(Dashboard dashboard)
        {
            // The target is cleared and then refilled with the same KPI instances from the working
            // Dashboard, in the same order.
            dashboard.Kpis.Clear();
            foreach (Kpi kpi in Dashboard.Kpis)
            {
                dashboard.Kpis.Add(kpi);
            }
        }

        internal Guid AddKpi()
        {
            Kpi kpi;
            kpi = new Kpi();
            int kpiIndex = 0;
            // Calculate index for the new KPI
            if (Dashboard.Kpis.Count > 0)
            {
                // Names are matched on "kpi" without regard to case, and a suffix that does not
                // parse counts as 0. For example, with KPI2 and kpi5 the new name is KPI6; with no
                // match the new name is KPI1.
                var kpis = Dashboard.Kpis.Where(k => k.Name.ToLower().StartsWith("kpi"));
                if (kpis.Any())
                {
                    kpiIndex = kpis.Select(k =>
                    {
                        int ki;
                        if (!int.TryParse(k.Name.ToLower().Substring("kpi".Length), out ki))
                            ki = 0;
                        return ki;
                    }).Max();
                }
            }

            kpi.Name = string.Format("KPI{0}", ++kpiIndex);

            Dashboard.Kpis.Add(kpi);

            return kpi.Id;
        }

        /// <summary>
        /// The position comes from the caller as itemIndex instead of being looked up. When no
        /// items remain, nothing is selected.
        /// </summary>
        internal void DeleteKpi(int itemIndex, Guid kpiId, Guid? selectedKpiId)
        {            
            Kpi kpi = Dashboard.Kpis.Single(k => k.Id.Equals(kpiId));

            try
            {
                Dashboard.Kpis.Remove(kpi);
                form.Rebind();

                if (null != selectedKpiId && selectedKpiId.Equals(kpiId) && form.Items.Count > 0)
                {
                    Guid toSelectKpi;
                    // The KPI now at the deleted position is chosen while the count is still above
                    // that position; otherwise the previous KPI is chosen, or index 0.
                    if (form.Items.Count > itemIndex)
                    {
                        toSelectKpi = form.Items[itemIndex == form.Items.Count ? itemIndex - 1 : itemIndex];
                    }
                    else
                    {
                        toSelectKpi = form.Items[itemIndex == 0 ? itemIndex : itemIndex - 1];
                    }
                    form.SelectKpi(toSelectKpi);
                }
            }
            catch (KpiReferenceExeption ex)
            {
                IUIService uiService = (IUIService)form.GetService(typeof(IUIService));
                uiService.ShowMessage(ex.Message);
            }
        }

        internal void UpdateKpiName(Guid kpiId, string kpiName)
        {
            Kpi kpi = Dashboard.Kpis.Single(f => f.Id.Equals(kpiId));
            // The comparison ignores case, so renaming "kpi1" to "KPI1" leaves the name unchanged.
            if (string.Compare(kpi.Name, kpiName, true) != 0)
            {
                kpi.Name = kpiName;
            }            
        }        
    }
}
