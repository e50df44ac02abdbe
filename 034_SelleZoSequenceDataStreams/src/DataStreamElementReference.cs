/*
 * Base class for references that point to another data stream element by Id. The Id is stored as
 * ToId in the property bag, and the resolving subclasses treat Guid.Empty as no target.
 */
using System;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    public abstract class DataStreamElementReference : DataStreamElement, IDataStreamElementReference
    {
        protected DataStreamElementReference() { }

        protected DataStreamElementReference(Guid toId)
        {
            Set<Guid>("ToId", toId);
        }

        public Guid ToId
        {
            get { return Get<Guid>("ToId"); }
            set { Set<Guid>("ToId", value); }
        }
    }
}
