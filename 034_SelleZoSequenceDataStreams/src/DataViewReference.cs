/*
 * Reference to a data view by Id. It is resolved from the nearest DataStream ancestor, and the
 * walk up the tree follows only parents that are DataStreamElements.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Extensions;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    public sealed class DataViewReference : DataStreamElementReference
    {
        public DataViewReference() { }
        public DataViewReference(Guid dataViewId) : base(dataViewId) { }

        public DataView DataView
        {
            get
            {
                // An empty ToId gives null, and so does a chain with no DataStream ancestor.
                if (ToId != Guid.Empty)
                {
                    DataStream container = null;
                    for (DataStreamElement parent = Parent as DataStreamElement; parent != null && container == null; parent = parent.Parent as DataStreamElement)
                    {
                        container = parent as DataStream;
                    }

                    if (container != null)
                    {
                        // SingleOrDefault returns null when no view has this Id, but it still
                        // throws when more than one view does.
                        return container.DataViews.SingleOrDefault(dv => dv.Id == ToId);
                    }
                }
                return null;
            }
        }
    }
}
