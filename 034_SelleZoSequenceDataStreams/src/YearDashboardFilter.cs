/*
 * Date filter registered as Year in the Date category and bound to YearDashboardFilterBinding. Its
 * From and To parameters come from GenericDateRangeDashboardFilter.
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
    [ComponentController(typeof(YearDashboardFilterBinding), typeof(IDashboardFilterBinding))]
    [DashboardFilterMetadata("Year", "Date")]
    public sealed class YearDashboardFilter : GenericDateRangeDashboardFilter
    {
        public YearDashboardFilter()
        { }
    }
}
