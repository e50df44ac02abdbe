using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Data.Indexes;


namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Represents the persistence manager for Entity Data Model.
    /// </summary>
    public class EntityDataModelPersistenceManager : IPersistenceManager2, IPersistenceManager
    {

        /// <summary>
        /// Gets the entity query.
        /// </summary>
        /// <value>The entity query.</value>
        protected EntityQuery Query { get { return query; } }

        /// <summary>
        /// Gets the database data source.
        /// </summary>
        /// <value>The database data source.</value>
        protected DbTableDataSourceDefinition DataSource { get { return dataSource; } }

        /// <summary>
        /// Gets a value indicating whether the ActivityInstanceId key exists.
        /// </summary>
        /// <value><c>true</c> if ActivityInstanceId key exists; otherwise, <c>false</c>.</value>
        protected bool IsActivityInstanceIdKeyExists { get { return DataSource.IsKeyExists( "fldIActId" ); } }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>The options.</value>
        protected IPersistenceManagerOptions Options { get; private set; }

        private readonly EntityQuery query;
        private readonly DbTableDataSourceDefinition dataSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataModelPersistenceManager"/> class.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="dataSource">The database data source.</param>
        /// <exception cref="System.ArgumentNullException">query;@"Parameter value cannot be null or empty."</exception>
        /// <exception cref="System.ArgumentNullException">dataSource;@"Parameter value cannot be null or empty."</exception>
        public EntityDataModelPersistenceManager( EntityQuery query, DbTableDataSourceDefinition dataSource )
        {
            Guard.ArgumentNotNull( "query", query );
            Guard.ArgumentNotNull( "dataSource", dataSource );

            this.query = query;
            this.dataSource = dataSource;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataModelPersistenceManager"/> class.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="dataSource">The database data source.</param>
        /// <param name="options">The options.</param>
        /// <exception cref="System.ArgumentNullException">query;@"Parameter value cannot be null or empty."</exception>
        /// <exception cref="System.ArgumentNullException">dataSource;@"Parameter value cannot be null or empty."</exception>
        /// <exception cref="System.ArgumentNullException">options;@"Parameter value cannot be null or empty."</exception>
        public EntityDataModelPersistenceManager( EntityQuery query, DbTableDataSourceDefinition dataSource, IPersistenceManagerOptions options )
        {
            Guard.ArgumentNotNull( "query", query );
            Guard.ArgumentNotNull( "dataSource", dataSource );
            Guard.ArgumentNotNull( "options", options );

            this.query = query;
            this.dataSource = dataSource;
            this.Options = options;
        }

        /// <summary>
        /// Gets the mandatory fields.
        /// </summary>
        /// <returns>list of DbDataField</returns>
        protected virtual IEnumerable<IDbDataField> GetMandatoryFields()
        {
            // System and primary key members are mandatory; GetPersistanceFields returns the
            // remaining members, so each persistent member lands in exactly one of the two lists.
            foreach( EntityProperty property in query.ElementType.PersistentMembers.Where( p => p.IsSystem || p.IsPrimaryKey ) )
            {
                yield return CreateDbDataFieldFromEntityProperty( property );
            }
        }

        /// <summary>
        /// Gets the persistance fields.
        /// </summary>
        /// <returns>list of DbDataField</returns>
        protected virtual IEnumerable<IDbDataField> GetPersistanceFields()
        {
            foreach( EntityProperty property in query.ElementType.PersistentMembers.Where( p => !p.IsSystem && !p.IsPrimaryKey ) )
            {
                yield return CreateDbDataFieldFromEntityProperty( property );
            }
        }

        /// <summary>
        /// Creates the persistance column/field from entity property.
        /// </summary>
        /// <param name="property">The Entity property.</param>
        /// <returns>instance of <see cref="DbDataField"/> class.</returns>
        protected virtual DbDataField CreateDbDataFieldFromEntityProperty( EntityProperty property )
        {
            DbType type = EntityTypeKindConverter.GetDbType( property.TypeKind );
            // A MaxLength of 0 means none was set, so the default size for the type kind is used
            // instead.
            int size = property.MaxLength != 0 ? property.MaxLength : EntityTypeKindConverter.GetSize( property.TypeKind );
            if( property.IsPrimaryKey )
            {
                bool isIndexActive = true;
                if( this.Options != null && this.Options.AutoGenerateIndexesBasedOnDataSource == true && this.IsActivityInstanceIdKeyExists == false )
                {
                    //Disable the primary key index when the [fldIActId] key doesn't exist in the data source
                    isIndexActive = false;
                }

                // Identity columns always start at 1 and step by 1.
                return new DbDataField( property.DataSourceName, type, size, property.Nullable, DbKeyType.PrimaryKey, isIndexActive, property.IsIdentity, 1L, 1L );
            }
            else
            {
                // Fields that are not keys never get an active index.
                return new DbDataField( property.DataSourceName, type, size, property.Nullable, DbKeyType.None, false, property.IsIdentity, 1L, 1L );
            }
        }

        /// <summary>
        /// Persists the current instance data.
        /// </summary>
        public virtual void Persist()
        {
            // Only tables on the default connection that are marked updatable are touched;
            // anything else is skipped without an error.
            if ( dataSource != null && dataSource.UseDefaultConnection && dataSource.IsUpdatable )
            {
                using ( DbTableManager tableManager = this.dataSource.CreateTableManager() )
                {
                    // An existing table is altered to match the fields, and a missing one is
                    // created, with this manager supplying fields and indexes either way.
                    if ( tableManager.Exists() )
                    {
                        tableManager.UpdateTable( this );
                    }
                    else
                    {
                        tableManager.CreateTable( this );
                    }
                }
            }
        }

        /// <summary>
        /// Gets the mandatory fields.
        /// </summary>
        /// <returns>list of DbDataField</returns>
        IEnumerable<IDbDataField> IPersistenceManager.GetMandatoryFields()
        {
            return GetMandatoryFields();
        }

        /// <summary>
        /// Gets the persistance fields.
        /// </summary>
        /// <returns>list of DbDataField</returns>
        IEnumerable<IDbDataField> IPersistenceManager.GetPersistanceFields()
        {
            return GetPersistanceFields();
        }

        /// <summary>
        /// Gets the Table Indexes.
        /// </summary>
        /// <returns>list of IDbTableIndex</returns>
        protected virtual IEnumerable<IDbTableIndex> GetTableIndexes()
        {
            // Data source indexes are used only when auto-generation is on and the fldIActId key
            // exists, the same condition that leaves the primary key index active. Otherwise an
            // empty list is returned and no indexes are built.
            if (this.Options != null && this.Options.AutoGenerateIndexesBasedOnDataSource == true && this.IsActivityInstanceIdKeyExists == true)
            {
                return this.DataSource.GetTableIndexes();
            }

            return new LinkedList<IDbTableIndex>();
        }


        /// <summary>
        /// Gets the Table Indexes.
        /// </summary>
        /// <returns>list of IDbTableIndex</returns>
        IEnumerable<IDbTableIndex> IPersistenceManager2.GetTableIndexes()
        {
            return GetTableIndexes();
        }
    }
}
