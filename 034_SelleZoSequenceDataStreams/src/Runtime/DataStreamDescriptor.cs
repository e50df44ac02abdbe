/*
 * Runtime view of one DataStream definition with its configuration. The constructor creates the
 * data view, visual, filter and dashboard descriptor collections, each given this descriptor, and
 * the stream's request handler, which receives the authorization policy descriptors. Instances are
 * cached per DataStream by GetDataStreamDescriptor, so one descriptor serves all requests for that
 * stream.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Utility;

using SelleZo.Sequence.DataStreams.Contracts;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public sealed class DataStreamDescriptor : IDataStreamDescriptor
    {
        #region Fields
        
        private readonly DataStream dataStream;
        private readonly DataViewDescriptorCollection dataViewsDescriptors;
        private readonly VisualDescriptorCollection visualDescriptors;
        private readonly FilterDescriptorCollection filterDescriptors;
        private readonly DashboardDescriptorCollection dashboardDescriptors;
        private readonly IDataStreamConfiguration configuration;
        /// <summary>
        /// Entry point for requests against this stream, set once in the constructor.
        /// </summary>
        private IRequestHandler requestHandler;
        #endregion

        /// <summary>
        /// Internal, so descriptors are built through GetDataStreamDescriptor, which caches them.
        /// </summary>
        internal DataStreamDescriptor(DataStream dataStream, IDataStreamConfiguration configuration, IEnumerable<AuthorizationPolicyDescriptor> authorizationPolicyDescriptors)
        {
            Guard.ArgumentNotNull("dataStream", dataStream);
            Guard.ArgumentNotNull("configuration", configuration);

            this.dataStream = dataStream;
            this.configuration = configuration;
            // Only a back reference is passed here; DataViewDescriptorCollection builds its
            // entries on first access.
            this.dataViewsDescriptors = new DataViewDescriptorCollection(this);
            this.visualDescriptors = new VisualDescriptorCollection(this);
            this.filterDescriptors = new FilterDescriptorCollection(this);
            this.dashboardDescriptors = new DashboardDescriptorCollection(this);
            // The authorization policy descriptors go only to the request handler; the descriptor
            // keeps no copy of them.
            this.requestHandler = new DataStreamRequestHandler(this, authorizationPolicyDescriptors);
        }

        #region Public Members

        /// <summary>
        /// Gets the name of this DataStream.
        /// </summary>
        public string Name { get { return this.dataStream.Name; } }

        /// <summary>
        /// Returns the "Container/Name" form that GetDataStream matches on.
        /// </summary>
        public string QualifiedName { get { return this.DataStream.Container + "/" + this.DataStream.Name; } }

        public DataViewDescriptorCollection DataViewsDescriptors { get { return this.dataViewsDescriptors; } }

        public VisualDescriptorCollection VisualDescriptors { get { return this.visualDescriptors; } }

        public FilterDescriptorCollection FilterDescriptors { get { return this.filterDescriptors; } }

        public DashboardDescriptorCollection DashboardDescriptors { get { return this.dashboardDescriptors; } }

        public DataStream DataStream
        {
            get { return this.dataStream; }
        }

        public IDataStreamConfiguration Configuration
        {
            get { return this.configuration; }
        }

        public IRequestHandler RequestHandler
        {
            get { return this.requestHandler; }
        }

        #endregion
    }
}
