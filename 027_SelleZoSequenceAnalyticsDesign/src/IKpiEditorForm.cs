/*
 * KPI editor form contract: KPI item ids, selecting one by id, and rebinding.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IKpiEditorForm : IDashboardItemForm
    {
        IList<Guid> Items { get; }

        void SelectKpi(Guid kpiId);
        void Rebind();
    }
}
