/*
 * Request parameter that carries the Id of a dashboard filter in its property bag. It is bound at
 * runtime through DashboardFilterParameterBinding.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;
using System;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [ComponentController(typeof(DashboardFilterParameterBinding), typeof(IParameterBinding))]
    public class DashboardFilterParameter : RequestParameter
    {
        public Guid DashboardFilterId
        {
            get { return Get<Guid>("DashboardFilterId"); }
            set { Set<Guid>("DashboardFilterId", value); }
        }
    }
}
