/*
 * Declares the design-time contracts: a designer session that holds a DataStream and can save it,
 * a cache that stores sessions under string keys, and a service that loads data streams and
 * packages by id and hands out sessions.
 */
using SelleZo.Sequence.DataStreams.Packaging;
using System;

namespace SelleZo.Sequence.DataStreams.Design
{
    interface IDataStreamDesignerSession
    {
        DataStream DataStream { get; }

        void Save();
    }

    interface IDataStreamDesignerSessionCache
    {
        IDataStreamDesignerSession GetOrCreateDesignerSession(string sessionKey, Func<IDataStreamDesignerSession> createSessionCallback);

        IDataStreamDesignerSession GetDesignerSession(string sessionKey);

        void RemoveDesignerSession(string sessionKey);

        void Clear();
    }

    interface IDataStreamDesigntimeService
    {
        SelleZo.Sequence.DataStreams.Runtime.IDataStreamConfiguration Configuration { get; }

        DataStream GetDataStream(Guid dataStreamId);

        DataStreamPackage GetDataStreamPackage(Guid dataStreamId);

        /// <summary>
        /// The session key arrives as a Func&lt;string&gt; callback rather than as a plain string.
        /// </summary>
        IDataStreamDesignerSession GetOrCreateDesignerSession(Func<string> sessionKey, Guid dataStreamId);

        IDataStreamDesignerSession GetDesignerSession(string sessionKey);

        void RemoveDesignerSession(string sessionKey);
    }
}
