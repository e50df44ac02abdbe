using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data.Modeling;
using System.Transactions;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Represents the instance of IPersistenceManager provider.
    /// </summary>
    public class EntityDataModelPersistenceManagerProvider
    {

        /// <summary>
        /// Gets the entity data model.
        /// </summary>
        /// <value>the <see cref="EntityDataModel"/>.</value>
        protected EntityDataModel EntityDataModel { get { return this.entityDataModel; } }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>The options.</value>
        protected IPersistenceManagerOptions Options { get; private set; }

        private readonly EntityDataModel entityDataModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataModelPersistenceManagerProvider"/> class.
        /// </summary>
        /// <param name="entityDataModel">entity data model instance.</param>
        /// <exception cref="System.ArgumentNullException">entityDataModel;@"Parameter value cannot be null or empty."</exception>
        public EntityDataModelPersistenceManagerProvider( EntityDataModel entityDataModel )
        {
            Guard.ArgumentNotNull( "entityDataModel", entityDataModel );

            this.entityDataModel = entityDataModel;
            this.Options = new EntityDataModelPersistenceManagerOptions();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataModelPersistenceManagerProvider"/> class.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <param name="entityDataModel">entity data model instance.</param>
        /// <exception cref="System.ArgumentNullException">entityDataModel;@"Parameter value cannot be null or empty."</exception>
        /// <exception cref="System.ArgumentNullException">options;@"Parameter value cannot be null or empty."</exception>
        public EntityDataModelPersistenceManagerProvider( EntityDataModel entityDataModel, IPersistenceManagerOptions options )
        {
            Guard.ArgumentNotNull( "entityDataModel", entityDataModel );
            Guard.ArgumentNotNull( "options", options );

            this.entityDataModel = entityDataModel;
            this.Options = options;
        }

        /// <summary>
        /// Gets instances of IPersistenceManager.
        /// </summary>
        /// <returns>list of IPersistenceManager</returns>
        public virtual IEnumerable<IPersistenceManager> GetPersistenceManagers()
        {
            // Context and its Provider are dereferenced without null checks, unlike
            // EntityDataModel.GetDefaultEntityModel, so this needs a model attached to a context.
            IEntityModelWorkspace workspace = this.entityDataModel.Context.Provider.GetService<IEntityModelWorkspace>();
            EntityModel defaultEntityModel = this.EntityDataModel.EntityModelFactory.GetModel( workspace );
            // Reference queries are skipped, so no table is created for them.
            foreach( EntityQuery query in defaultEntityModel.DefaultContainer.Queries.Where( query => !query.IsReference ) )
            {
                // Only data sources whose underlying source is a LINQ definition are looked at;
                // any other kind gives null and is left out.
                LinqDataSourceDefinition dataSource = query.DataSource.UnderlinedDataSource as LinqDataSourceDefinition;
                if( dataSource != null && dataSource.TableType == LinqDataSourceDefinitionType.Table )
                {
                    // Evaluated lazily: nothing is resolved until the caller enumerates, and it
                    // runs again on each enumeration. The one-argument constructor gives default
                    // options, which turn index auto-generation off.
                    yield return CreatePersistenceManager( query, dataSource, this.Options );
                }
            }
        }

        /// <summary>
        /// Creates the instance of IPersistenceManager.
        /// </summary>
        /// <param name="query">The entity query.</param>
        /// <param name="ds">The database data source.</param>
        /// <param name="options">The options.</param>
        /// <returns>the instance of <see cref="SelleZo.Sequence.Data.IPersistenceManager"/> class.</returns>
        /// <exception cref="System.ArgumentNullException">query;@"Parameter value cannot be null or empty."</exception>
        /// <exception cref="System.ArgumentNullException">ds;@"Parameter value cannot be null or empty."</exception>
        /// <exception cref="System.ArgumentNullException">options;@"Parameter value cannot be null or empty."</exception>
        protected virtual IPersistenceManager CreatePersistenceManager( EntityQuery query, DbTableDataSourceDefinition ds, IPersistenceManagerOptions options )
        {
            return new EntityDataModelPersistenceManager( query, ds, options );
        }
    }
}
