/*
 * Builds request handlers for a data view whose DataView must be an EntityModelDataView. The
 * constructor checks and stores the descriptor and sets up three lazy values: the resolved
 * entity-model data source, and the descriptor lists for the view's where and order-by parameters.
 * CreateHandler forces all three on first use. It passes them, with the view and the
 * configuration's IServiceProvider, into a new EntityModelDataViewHandler, so every handler shares
 * the same resolved source and descriptor lists.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
	using System;
	using System.Linq;
	using System.Threading;
	using System.Collections.Generic;
	using Utility;
	using Guard = SelleZo.Sequence.Utility.Guard;

	internal sealed class EntityModelDataViewHandlerFactory : IRequestHandlerFactory
	{
		private DataViewDescriptor descriptor;
		private Lazy<EntityModelDataSource> dataSource;
		private Lazy<IList<ParameterDescriptor>> whereParameterDescriptors;
		private Lazy<IList<ParameterDescriptor>> orderByParameterDescriptors;

		internal EntityModelDataViewHandlerFactory(DataViewDescriptor descriptor)
		{
			Guard.ArgumentIsOfType(nameof(DataViewDescriptor.DataView), typeof(EntityModelDataView), descriptor.DataView);
			Guard.ArgumentNotNull(nameof(descriptor), descriptor);
			this.descriptor = descriptor;
			this.DataView = (EntityModelDataView)descriptor.DataView;

			// Resolution waits until the first CreateHandler; in this mode a failure from
			// GetDataSource is cached and rethrown on each later call.
			dataSource = new Lazy<EntityModelDataSource>(
				() =>
				{
					return GetDataSource(this.DataView);
				}, LazyThreadSafetyMode.ExecutionAndPublication);

			whereParameterDescriptors = new Lazy<IList<ParameterDescriptor>>(
				() =>
				{
					return CreateParameterDescriptors(this.DataView.WhereParameters, descriptor.Configuration);
				});
			orderByParameterDescriptors = new Lazy<IList<ParameterDescriptor>>(
				() =>
				{
					return CreateParameterDescriptors(this.DataView.OrderByParameters, descriptor.Configuration);
				});
		}

		private EntityModelDataView DataView
		{
			get;
		}

		/// <summary>
		/// The request is not consulted; each call builds a fresh handler over the shared lazily
		/// built state.
		/// </summary>
		public IRequestHandler CreateHandler(IRequest request)
		{
			return new EntityModelDataViewHandler(dataSource.Value.DataModel,
				descriptor.Configuration.Services.GetService<IServiceProvider>(),
				DataView,
				whereParameterDescriptors.Value,
				orderByParameterDescriptors.Value);
		}

		private static EntityModelDataSource GetDataSource(EntityModelDataView dataView)
		{
			var dataSource = dataView?.DataSourceReference?.DataSource;
			// A missing reference and a source of the wrong type raise different errors.
			if (dataSource == null)
            {
				throw ThrowUtil.DataSourceDoesNotExist(dataView.DataSourceName);
            }

			var edmDataSource = dataSource as EntityModelDataSource;
			if (edmDataSource == null)
            {
				throw ThrowUtil.DataSourceMustBeOfType(typeof(EntityModelDataSource));
			}
			return edmDataSource;
		}

		private static IList<ParameterDescriptor> CreateParameterDescriptors(ParameterCollection parameters, IDataStreamConfiguration configuration)
		{
			return parameters
				.Select(p => new ParameterDescriptor(p, configuration))
				.ToList();
		}
	}
}
