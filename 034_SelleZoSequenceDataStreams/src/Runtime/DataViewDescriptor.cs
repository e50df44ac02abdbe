/*
 * Wraps one DataView definition for the runtime, keeping the owning stream descriptor and its
 * configuration. HandlerFactory is looked up on every access from the configured
 * IRequestHandlerFactories service, keyed by the view's runtime type, so registrations made later
 * are picked up and nothing is cached.
 */
using System.ComponentModel.Design;

using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public sealed class DataViewDescriptor
    {
        private readonly DataView dataView;

        internal DataViewDescriptor(DataView dataView, IDataStreamDescriptor dataStreamDescriptor)
        {
            Guard.ArgumentNotNull("dataView", dataView);
            Guard.ArgumentNotNull("dataStreamDescriptor", dataStreamDescriptor);
            
            this.dataView = dataView;
            this.DataStreamDescriptor = dataStreamDescriptor;
            // Copied from the stream descriptor at construction, so it keeps that configuration
            // reference even if the stream descriptor's changes.
            this.Configuration = dataStreamDescriptor.Configuration;
        }

        #region Public Members.

        public string Name
        {
            get { return this.dataView.Name; }
        }

        public DataView DataView
        {
            get { return this.dataView; }
        }

        public IDataStreamConfiguration Configuration
        {
            get;
            private set;
        }

        internal IDataStreamDescriptor DataStreamDescriptor
        {
            get;
            private set;
        }

        #endregion

        public IRequestHandlerFactory HandlerFactory
        {
            get
            {
                // GetType() gives the concrete DataView subclass, so each subclass can map to its
                // own factory; a missing service would make the next line throw.
                var factories = this.Configuration.Services.GetService<IRequestHandlerFactories<IRequestHandlerFactory>>();
                return factories.GetFactory(dataView.GetType(), this);
            }
        }
    }
}
