/*
 * Observer contract: Observe attaches to a dashboard, UnObserve detaches, and callers hear of
 * edits and data column changes or deletions.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IDashboardObserver
    {
        event EventHandler DashboardModified;
        void Observe(Dashboard dashboard);
        void UnObserve();
        void SubscribeToDataColumnsDeletion(Action<IList<WorkflowElement>> action);
        void SubscribeToDataColumnsChanged(Action action);
    }
}
