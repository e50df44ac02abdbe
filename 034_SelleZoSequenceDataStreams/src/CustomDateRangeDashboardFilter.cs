/*
 * Date filter registered as CustomDateRange in the Date category and bound to
 * CustomDateRangeDashboardFilterBinding; its From and To parameters and their names come from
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
    [ComponentController(typeof(CustomDateRangeDashboardFilterBinding), typeof(IDashboardFilterBinding))]
    [DashboardFilterMetadata("CustomDateRange", "Date")]
    public sealed class CustomDateRangeDashboardFilter : GenericDateRangeDashboardFilter
    {
        public CustomDateRangeDashboardFilter()
        { }
    }
}
