/*
 * Date filter registered as YearAndMonth in the Date category and bound to
 * YearAndMonthDashboardFilterBinding. Its From and To parameters come from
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
    [ComponentController(typeof(YearAndMonthDashboardFilterBinding), typeof(IDashboardFilterBinding))]
    [DashboardFilterMetadata("YearAndMonth", "Date")]
    public sealed class YearAndMonthDashboardFilter : GenericDateRangeDashboardFilter
    {
        public YearAndMonthDashboardFilter()
        { }
    }
}
