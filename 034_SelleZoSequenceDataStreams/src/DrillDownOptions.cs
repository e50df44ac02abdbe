/*
 * Holds a drill-down URL and a list of data field names. The list reads as an empty array when it
 * was never set.
 */
using System;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    public sealed class DrillDownOptions : DataStreamElement
    {
        public string DrillDownUrl
        {
            get { return Get<string>("DrillDownUrl"); }
            set { Set<string>("DrillDownUrl", value); }
        }

        public string[] DrillDownDataFields
        {
            get { return Get<string[]>("DrillDownDataFields", new string[] { }); }
            set { Set<string[]>("DrillDownDataFields", value); }
        }
    }
}
