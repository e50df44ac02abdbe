/*
 * Read access to data streams: all of them, one by id, or a Try form that reports a missing id
 * through its bool result.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using System;
    using System.Collections.Generic;

    public interface IDataStreamDefinitionService
    {
        IEnumerable<DataStream> DataStreams { get; }

        DataStream GetDataStream(Guid dataStreamId);

        bool TryGetDataStream(Guid dataStreamId, out DataStream dataStream);
    }
}
