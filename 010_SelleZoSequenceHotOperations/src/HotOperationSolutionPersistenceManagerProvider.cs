/*
 * Makes the provider create HotOperationSolutionPersistenceManager instances, so its tables get
 * the suffix-specific indexes; the constructors only forward to the base provider.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.HotOperations
{
    class HotOperationSolutionPersistenceManagerProvider : EntityDataModelPersistenceManagerProvider
    {
        /// <summary>
        /// Passes the query, table source and options through unchanged.
        /// </summary>
        protected override IPersistenceManager CreatePersistenceManager(EntityQuery query, DbTableDataSourceDefinition ds, IPersistenceManagerOptions options)
        {
            return new HotOperationSolutionPersistenceManager(query,  ds, options);
        }

        public HotOperationSolutionPersistenceManagerProvider(EntityDataModel entityDataModel)
            : base(entityDataModel)
        {

        }

        public HotOperationSolutionPersistenceManagerProvider(EntityDataModel entityDataModel, IPersistenceManagerOptions options)
            : base(entityDataModel, options)
        {

        }

    }
}
