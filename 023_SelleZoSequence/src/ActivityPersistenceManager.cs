/*
 * Creates or updates the database table behind a data-bound activity. Persist acts only when the
 * activity's data source is an updatable DbTableDataSourceDefinition that uses the default
 * connection. It then has a table manager create or update the table, passing itself in. The
 * manager pulls mandatory fields, persistence fields and indexes through the explicit interface
 * members, which forward to the protected virtual methods that subclasses override.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Indexes;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Provides methods for data operations on activity table.
    /// </summary>
    public abstract class ActivityPersistenceManager : IPersistenceManager2
    {
        #region Fields

        private readonly DataBoundActivity activity;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityPersistenceManager"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        protected ActivityPersistenceManager(DataBoundActivity activity)
        {
            Guard.ArgumentNotNull("activity", activity);

            this.activity = activity;
        }

        #endregion

        #region IPersistenceManager Members

        /// <summary>
        ///  Performs the actual execution of the persistence.
        /// </summary>
        public virtual void Persist()
        {
            // The as-cast yields null for any other kind of data source, which makes Persist do
            // nothing.
            var dataSourceDefinition = this.Activity.DataSource as DbTableDataSourceDefinition;

            if (dataSourceDefinition != null
                && dataSourceDefinition.UseDefaultConnection
                && dataSourceDefinition.IsUpdatable)
            {
                // The manager is disposed once the create or update call returns or throws.
                using (DbTableManager manager = dataSourceDefinition.CreateTableManager())
                {
                    if (manager.Exists())
                    {
                        manager.UpdateTable(this);
                    } 
                    else
                    {
                        manager.CreateTable(this);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether activity instance ID column exists.
        /// </summary>
        protected bool IsActivityInstanceIdKeyExists
        {
            get
            {
                // True when the data source declares fldIActId as a key.
                return (this.Activity.DataSource as DbTableDataSourceDefinition).IsKeyExists("fldIActId");
            }
        }

        /// <summary>
        /// Gets the mandatory fields.
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerable<IDbDataField> GetMandatoryFields()
        {
            // True when fldIActId is not a key. It is passed as an argument to the fldId
            // definition.
            bool hasActivityInstanceField = !IsActivityInstanceIdKeyExists;
            // Five Int64 columns of size 8, with fldId as the primary key. Subclasses that
            // override this method replace the set.
            return new[]
            {
                new DbDataField("fldId", System.Data.DbType.Int64, 8, false, DbKeyType.PrimaryKey, hasActivityInstanceField, true, 1L, 1L),
                new DbDataField("fldIWfId", System.Data.DbType.Int64, 8, true),
                new DbDataField("fldIActId", System.Data.DbType.Int64, 8, true),
                new DbDataField("fldAIId", System.Data.DbType.Int64, 8, true),
                new DbDataField("fldMasterIWfId", System.Data.DbType.Int64, 8, true)
            };
        }

        /// <summary>
        /// Gets the persistance fields.
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerable<IDbDataField> GetPersistanceFields()
        {
            // Empty by default. Subclasses override it to add their own columns.
            return new DbDataField[] { };
        }

        /// <summary>
        /// Gets the table indexes.
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerable<IDbTableIndex> GetTableIndexes()
        {            
            var sourceTable = (this.Activity.DataSource as DbTableDataSourceDefinition);
            var isKeyExists = sourceTable.IsKeyExists("fldIActId");
            // The data source's indexes are used only when fldIActId is a key. Otherwise the table
            // gets an empty index list.
            if (sourceTable != null && isKeyExists)
            {
                return sourceTable.GetTableIndexes();
            }
            return new LinkedList<IDbTableIndex>();
        }

        #endregion

        #region IPersistenceManager2 Members

        /// <summary>
        /// The explicit interface members forward to the virtual methods, so calls made by the
        /// table manager reach subclass overrides.
        /// </summary>
        IEnumerable<IDbDataField> IPersistenceManager.GetPersistanceFields()
        {
            return this.GetPersistanceFields(); 
        }
        
        IEnumerable<IDbDataField> IPersistenceManager.GetMandatoryFields()
        {
            return this.GetMandatoryFields();
        }

        IEnumerable<IDbTableIndex> IPersistenceManager2.GetTableIndexes()
        {
            return this.GetTableIndexes();
        }

        #endregion

        #region Properties 
        /// <summary>
        /// Gets the activity.
        /// </summary>
        /// <value>The activity.</value>
        protected DataBoundActivity Activity
        {
            get
            {
                return this.activity;
            }
        }

        /// <summary>
        /// Gets the service provider.
        /// </summary>
        /// <value>The service provider.</value>
        protected IServiceProviderEx Engine
        {
            get
            {
                // Resolved through the activity's context on every access.
                return this.activity.Context.Provider;
            }
        }

        #endregion
    }
}
