/*
 * Reference to a data source by Id. It is resolved by walking up the Parent chain to the nearest
 * DataStream and searching that stream's DataSources.
 */
using System;
using System.Linq;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    public class DataSourceReference : DataStreamElementReference
    {
        public DataSourceReference() { }
        public DataSourceReference(Guid toId) : base(toId) { }

        public DataSource DataSource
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
                        // Single throws InvalidOperationException when no source has this Id or
                        // when more than one does. DataViewReference instead returns null when
                        // none matches.
                        return container.DataSources.Single(ds => ds.Id == ToId);
                    }
                }
                return null;
            }
        }
    }
}
