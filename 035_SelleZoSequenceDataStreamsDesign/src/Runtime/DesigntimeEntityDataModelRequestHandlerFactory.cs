/*
 * Builds design-time request handlers for an entity-model data view and picks a sample data
 * generator by the view's shape. The service provider is resolved once from the descriptor's
 * configuration. Each CreateHandler call then resolves the data source and the entity model
 * workspace again and wraps a new generator in a DesigntimeEntityDataModelRequestHandler.
 */
using System;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.DataStreams.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeEntityDataModelRequestHandlerFactory : IDesigntimeRequestHandlerFactory
    {
        private DataViewDescriptor descriptor;

        private IServiceProvider serviceProvider;

        internal DesigntimeEntityDataModelRequestHandlerFactory(DataViewDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException(nameof(descriptor));
            }

            this.descriptor = descriptor;
            this.serviceProvider = descriptor.Configuration.Services.GetService<IServiceProvider>();
        }

        public IRequestHandler CreateHandler(IRequest request)
        {
            // The cast throws if the descriptor's data view is not an EntityModelDataView.
            // GetDataSource throws if the data source is missing or of another type, and no
            // handler is built in either case.
            EntityModelDataView dataView = (EntityModelDataView)this.descriptor.DataView;
            EntityModelDataSource dataSource = GetDataSource(dataView);

            IEntityModelWorkspace entityModelWorkspace =
                (IEntityModelWorkspace)this.serviceProvider.GetService(typeof(IEntityModelWorkspace));

            IDataViewSampleDataGenerator sampleDataProvider;
            // A null or empty Select picks the named-query generator. Any Select text picks the
            // aggregation generator, which receives the whole data view instead of just the query
            // name.
            if (string.IsNullOrEmpty(dataView.Select)) // Not aggregation based data view (query defined)
            {
                sampleDataProvider = new EntityModelDataViewSampleDataGenerator(dataView.QueryName, dataSource, entityModelWorkspace);
            }
            else // Aggregation based (based on a query with attributes and aggregation functions and projections)
            {
                sampleDataProvider = new EntityModelDataViewAggregationSampleDataGenerator(dataView, dataSource, entityModelWorkspace);
            }

            return new DesigntimeEntityDataModelRequestHandler(sampleDataProvider);
        }

        /// <summary>
        /// Checks existence before type, so a missing source and a wrongly typed one raise
        /// different errors.
        /// </summary>
        private static EntityModelDataSource GetDataSource(EntityModelDataView dataView)
        {
            DataSource dataSource = dataView?.DataSourceReference?.DataSource;

            if (dataSource == null)
            {
                throw ThrowUtil.DataSourceDoesNotExist(dataView.DataSourceName);
            }

            if (dataSource as EntityModelDataSource == null)
            {
                throw ThrowUtil.DataSourceMustBeOfType(typeof(EntityModelDataSource));
            }

            return (EntityModelDataSource)dataSource;
        }
    }
}
