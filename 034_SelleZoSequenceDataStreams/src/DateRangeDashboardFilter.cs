/*
 * Date filter registered as DateRange in the Date category and bound to
 * DateRangeDashboardFilterBinding. Its From and To parameters come from
 * GenericDateRangeDashboardFilter.
 */
using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [DataContract]
    [ComponentController(typeof(DateRangeDashboardFilterBinding), typeof(IDashboardFilterBinding))]
    [DashboardFilterMetadata("DateRange", "Date")]
    public sealed class DateRangeDashboardFilter : GenericDateRangeDashboardFilter
    {
        public DateRangeDashboardFilter()
        { }
    }
}
