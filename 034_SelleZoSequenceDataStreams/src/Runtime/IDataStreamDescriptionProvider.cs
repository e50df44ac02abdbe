/*
 * Returns DataStreamDescriptor objects for all data streams, or for one chosen by Guid id or by
 * qualified name.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using System;
    using System.Collections.Generic;

    public interface IDataStreamDescriptionProvider
    {
        IEnumerable<DataStreamDescriptor> GetDataStreams();

        DataStreamDescriptor GetDataStream(Guid dataStreamId);

        DataStreamDescriptor GetDataStream(string qualifiedName);
    }
}
