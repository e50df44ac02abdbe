using System;
using System.Collections.Generic;

namespace SelleZo.Sequence
{
    /// <summary>
    /// The statistic values of a workflow by statistic name (ignoring case); the type expressions
    /// see behind WorkflowView.Statistics.
    /// </summary>
    [Serializable]
    public sealed class WorkflowStatisticsDictionary : Dictionary<string, double>
    {
        public WorkflowStatisticsDictionary()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public WorkflowStatisticsDictionary(IDictionary<string, double> values)
            : base(values, StringComparer.OrdinalIgnoreCase)
        {
        }

        private WorkflowStatisticsDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
