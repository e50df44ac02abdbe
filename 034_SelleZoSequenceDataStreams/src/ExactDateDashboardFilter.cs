/*
 * Date filter registered as ExactDate in the Date category and bound to
 * ExactDateDashboardFilterBinding. It still exposes the From and To pair from
 * GenericDateRangeDashboardFilter.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [DataContract]
    [ComponentController(typeof(ExactDateDashboardFilterBinding), typeof(IDashboardFilterBinding))]
    [DashboardFilterMetadata("ExactDate", "Date")]
    public sealed class ExactDateDashboardFilter : GenericDateRangeDashboardFilter
    {
        public ExactDateDashboardFilter()
        { }
    }
}
