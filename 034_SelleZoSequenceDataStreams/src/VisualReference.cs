/*
 * Points to a visual by Id and resolves it by walking up from Parent to the nearest DataStream
 * ancestor, then searching that stream's Visuals.
 */
using System;
using System.Linq;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    public sealed class VisualReference : DataStreamElementReference
    {
        public VisualReference() : base()
        {
        }

        public VisualReference(System.Guid toId) : base(toId)
        {
        }

        public Visual Visual
        {
            get
            {
                // An empty ToId, no DataStream among the ancestors, or no visual with that Id all
                // give null.
                if (ToId != Guid.Empty)
                {
                    DataStream dataStream = null;
                    DataStreamElement parent = Parent as DataStreamElement;

                    while (parent != null && dataStream == null)
                    {
                        if (parent is DataStream)
                        {
                            dataStream = (DataStream)parent;
                        }

                        parent = parent.Parent as DataStreamElement;
                    }

                    if (dataStream != null)
                    {
                        // SingleOrDefault returns null on no match and throws
                        // InvalidOperationException if two visuals share the Id.
                        return dataStream.Visuals.SingleOrDefault(ds => ds.Id == ToId);
                    }
                }

                return null;
            }
        }
    }
}
