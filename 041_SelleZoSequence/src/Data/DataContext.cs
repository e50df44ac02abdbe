using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SelleZo.Sequence.Data {
    /// <summary>
    /// Represents a strongly typed context to query and update a single data source.
    /// Used with <see cref="DataContextManager"/> service. 
    /// </summary>
    [DebuggerDisplay("{EntityModel.Name}")]
    public sealed class DataContext : IDisposable {
        private bool disposed;
        private List<EntityContainer> loadedContainers;
        EntityModel entityModel;
        DataContextManager manager;
        int? commandTimeout;
        IEntityProvider entityProvider;
        IEntityContext entityContext;

        /// <summary>
        /// Specifies whether to cache the DataQuery view (true) or to execute the DataQuery everytime (false).
        /// </summary>
        bool enableQueryPlanCaching = true;
        /// <summary>
        /// Both caching flags are copied into the provider when it is created; the setters also
        /// push changes into a provider that already exists.
        /// </summary>
        bool enableQueryDataCaching = true;

        internal DataContext(DataContextManager dataManager, EntityModel entityModel) {
            manager = dataManager;
            this.entityModel = entityModel;
        }

        /// <summary>
        /// Gets the defined Entity Model this object is using.
        /// </summary>
        public EntityModel EntityModel {
            get { return entityModel; }
        }

        /// <summary>
        /// Gets the owner manager instance for this object.
        /// </summary>
        public DataContextManager Manager {
            get { return manager; }
        }

        public bool EnableQueryPlanCaching {
            get {
                return enableQueryPlanCaching;
            }
            set {
                enableQueryPlanCaching = value;

                if (this.entityProvider != null) {
                    this.entityProvider.LoadOptions.EnableQueryPlanCaching = value;
                }
            }
        }

        public bool EnableQueryDataCaching {
            get {
                return enableQueryDataCaching;
            }
            set {
                this.enableQueryDataCaching = value;

                if (this.entityProvider != null) {
                    this.entityProvider.LoadOptions.EnableQueryDataCaching = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value specifying the time-out value of the command, in seconds.
        /// </summary>
        public int CommandTimeout {
            // Without an explicit value the timeout is read from configuration on every get; the
            // provider keeps whatever value it had when it was created.
            get {
                if (!commandTimeout.HasValue) {
                    var database = ConfigUtil.GetDatabase();
                    return database.CommandTimeout;
                }
                return commandTimeout.Value;
            }
            set {
                this.commandTimeout = value;
            }
        }

        internal IEntityProvider EntityProvider {
            get {
                EnsureEntityProvider();
                return entityProvider;
            }
        }

        internal IEntityContext EntityContext {
            get {
                return entityContext;
            }
        }

        /// <summary>
        /// Gets the entity query as a <see cref="IEntityQuery{T}"/>, using the specified query name.
        /// </summary>
        public IEntityQuery<T> GetQuery<T>(string queryName) {
            return (IEntityQuery<T>)GetQuery(queryName);
        }

        /// <summary>
        /// Gets the entity query as a <see cref="IEntityQuery"/>, using the specified query name.
        /// </summary>
        public IEntityQuery GetQuery(string queryName) {
            var query = GetEntityQueryWithCheck(queryName);
            EnsureTableQuery(query);
            // Only table queries can be exposed for LINQ; other source kinds throw before a
            // provider is created.
            return this.EntityProvider.CreateQuery(queryName);
        }

        /// <summary>
        /// Gets the entity table as a <see cref="IEntityTable{T}"/>, using the specified table query name.
        /// </summary>
        public IEntityTable<T> GetTable<T>(string queryName) {
            return (IEntityTable<T>)GetTable(queryName);
        }

        /// <summary>
        /// Gets the entity table as a <see cref="IEntityTable"/>, using the specified table query name.
        /// </summary>
        public IEntityTable GetTable(string queryName) {
            EntityQuery query = GetEntityQueryWithCheck(queryName);
            EnsureTableQuery(query);
            EnsureEntityContext();
            return entityContext.GetTable(queryName);
        }

        /// <summary>
        /// Executes a query view, using the specified query name and parameter values.
        /// </summary>
        public IEntityQueryView<T> ExecuteQuery<T>(string queryName, params object[] parameters) {
            return (IEntityQueryView<T>)ExecuteQuery(queryName, parameters);
        }

        /// <summary>
        /// Executes a query view, using the specified query name and parameter values.
        /// </summary>
        public IEntityQueryView ExecuteQuery(string queryName, params object[] parameters) {
            EntityQuery query = GetEntityQueryWithCheck(queryName);
            return ExecuteQuery(query, parameters);
        }

        /// <summary>
        /// Gets the entity query as a <see cref="IDataQuery"/>, using the specified query name.
        /// </summary>
        public IDataQuery GetDataQuery(string queryName) {
            var query = GetEntityQueryWithCheck(queryName);
            EnsureTableQuery(query);
            return this.EntityProvider.CreateDataQuery(queryName);
        }

        /// <summary>
        /// Gets the entity table as a <see cref="IDataTable"/>, using the specified table query name.
        /// </summary>
        public IDataTable GetDataTable(string queryName) {
            EntityQuery query = GetEntityQueryWithCheck(queryName);
            EnsureTableQuery(query);
            EnsureEntityContext();
            return entityContext.GetDataTable(queryName);
        }

        /// <summary>
        /// Executes a query, using the specified query name and parameter values.
        /// </summary>
        public IDataQueryView ExecuteDataQuery(string queryName, params object[] parameters) {
            return (IDataQueryView)ExecuteQuery(queryName, parameters);
        }

        /// <summary>
        /// Executes a row query, using the specified query name and key values.
        /// </summary>
        public T ExecuteRow<T>(string queryName, params object[] keys) {
            return (T)ExecuteRow(queryName, keys);
        }

        /// <summary>
        /// Executes a row query, using the specified query name and key values.
        /// </summary>
        public IDataRow ExecuteDataRow(string queryName, params object[] keys) {
            return (IDataRow)ExecuteRow(queryName, keys);
        }

        /// <summary>
        /// Executes a row query, using the specified query name and key values.
        /// </summary>
        public object ExecuteRow(string queryName, params object[] keys) {
            EntityQuery query = GetEntityQueryWithCheck(queryName);
            return ExecuteRow(query, keys);
        }

        /// <summary>
        /// Executes an expression, using the specified data item as immutable data source.
        /// </summary>
        public object ExecuteExpression(string expression, object dataItem) {
            return ExecuteExpression(expression, dataItem, null);
        }

        /// <summary>
        /// Executes an expression, using the specified data item as immutable data source.
        /// </summary>
        public object ExecuteExpression(string expression, object dataItem, IDictionary<string, object> parameters) {
            return manager.ExecuteExpressionInternal(expression, dataItem, parameters);
        }

        /// <summary>
        /// Submits changes made in any of the row objects contained in the underlying
        /// <see cref="IEntityTable"/> instances back to the database. If an optimistic concurrency conflict occurs,
        /// the submit fails and <see cref="IEntityContext.SubmitConflicts"/> will be filled with the
        /// conflict information. For more information on handling conflicts, 
        /// see <see cref="IEntityContext.SubmitChanges()"/>.
        /// </summary>
        public void SubmitChanges() {
            manager.SubmitChanges(new DataContext[] { this });
        }

        /// <summary>
        /// Rejects the changes in objects contained in the <see cref="IEntityTable"/> instances to 
        /// their original values.
        /// </summary>
        public void ClearChanges() {
            manager.ClearChanges(new DataContext[] { this });
        }

        /// <summary>
        /// Performs the context-associated tasks for executing, freeing, or resetting 
        /// <see cref="DataContext"/> instance resources.
        /// </summary>
        public void Dispose() {
            if (!disposed) {
                // The context is disposed before the provider it was created from; a second
                // Dispose does nothing.
                if (entityContext != null) { entityContext.Dispose(); }
                if (entityProvider != null) { entityProvider.Dispose(); }

                disposed = true;
            }

            GC.SuppressFinalize(this);
        }


        private IEntityQueryView ExecuteQuery(EntityQuery query, params object[] parameters) {
            IEntityQueryView result = null;
            // The view factory is closed over the element type at run time, so ElementType must be
            // set for every executed query.
            var factory = (IEntityQueryViewFactory)Activator.CreateInstance(typeof(EntityQueryViewFactory<>)
                .MakeGenericType(query.ElementType.ClrType));

            // Table queries are wrapped as lazy LINQ views; other sources run immediately with the
            // parameters and return their output parameters.
            if (IsTableQuery(query)) {
                result = factory.CreateView(this.GetQuery((string)query.Name), new EntityQueryViewContext(this));
            } else {
                object rawResult = null;
                try {
                    var context = CreateExecutionContext(query, parameters);
                    context.RetrieveOutputParameters = true;
                    rawResult = ExecuteDataSource(query, context);

                    result = factory.CreateView(query, rawResult, context.ExecutionParameters, context.OutputParameters, new EntityQueryViewContext(this));
                } finally {
                    // The raw result is disposed once the view has been built, so the view must
                    // not keep a reference to it.
                    if (rawResult != null && rawResult is IDisposable) { ((IDisposable)rawResult).Dispose(); }
                }
            }

            return result;
        }

        /// <summary>
        /// Table queries look the row up by key; other queries need key-marked parameters, which
        /// are filled from keys in order.
        /// </summary>
        private object ExecuteRow(EntityQuery query, params object[] keys) {
            if (IsTableQuery(query)) {
                return this.GetQuery((string)query.Name).FirstOrDefaultByKey(keys);
            } else {
                if (!query.IsParameterizable) {
                    throw ThrowUtilEx.EntityQueryDoesNotSupportParameters(query.Name.LocalName);
                }

                var count = 0;
                var length = query.Parameters.Count;
                object[] values = new object[length];
                for (int i = 0; i < length; i++) {
                    var parameter = query.Parameters[i];
                    object value = null;
                    // A parameter marked as key 1, 2 or 3 takes keys[0], [1] or [2]; the first
                    // matching mark wins, and every other parameter gets its type's default.
                    if ((parameter.Mask & EntityParameterMask.ItemKey1) == EntityParameterMask.ItemKey1) {
                        if (keys.Length < 1) {
                            throw ThrowUtilEx.EntityQueryKeyParametersCountMismatch(query.Name.LocalName);
                        } else {
                            value = keys[0];
                        }
                        count++;
                    } else if ((parameter.Mask & EntityParameterMask.ItemKey2) ==
                        EntityParameterMask.ItemKey2) {
                        if (keys.Length < 2) {
                            throw ThrowUtilEx.EntityQueryKeyParametersCountMismatch(query.Name.LocalName);
                        } else {
                            value = keys[1];
                        }
                        count++;
                    } else if ((parameter.Mask & EntityParameterMask.ItemKey3) ==
                        EntityParameterMask.ItemKey3) {
                        if (keys.Length < 3) {
                            throw ThrowUtilEx.EntityQueryKeyParametersCountMismatch(query.Name.LocalName);
                        } else {
                            value = keys[2];
                        }
                        count++;
                    } else {
                        value = TypeUtil.GetDefaultValue(parameter.ClrType);
                    }

                    if (!TypeUtil.TryConvertValue(value, parameter.ClrType, out value)) {
                        throw ThrowUtilEx.EntityQueryParameterValueIsInvalid(query.Name.LocalName, parameter.Name);
                    }

                    values[i] = value;
                }

                // The number of key parameters must equal the number of keys given, so a query
                // with no key parameter, or extra keys, throws. Example: two key parameters and
                // keys {5} throws on the length check, and keys {5,7,9} fails here.
                if (count == 0 || count != keys.Length) {
                    throw ThrowUtilEx.EntityQueryKeyParametersCountMismatch(query.Name.LocalName);
                }

                var view = ExecuteQuery(query, values);
                // Only the first row is returned; an empty result gives null.
                if (view.Count != 0) { return view[0]; }

                return null;
            }
        }

        private void EnsureEntityProvider() {
            if (this.entityProvider == null) {
                // The provider is created lazily on first use, taking the settings current at that
                // moment.
                this.entityProvider = manager.CreateQueryProviderInternal(entityModel);
                this.entityProvider.LoadOptions.EnableQueryPlanCaching = this.EnableQueryPlanCaching;
                this.entityProvider.LoadOptions.EnableQueryDataCaching = this.EnableQueryDataCaching;
                this.entityProvider.LoadOptions.CommandTimeout = this.CommandTimeout;
            }
        }

        private void EnsureEntityContext() {
            if (entityContext == null) {
                entityContext = EntityProvider.CreateContext();
            }
        }

        private DataSourceExecutionContext CreateExecutionContext(EntityQuery query, params object[] parameters) {
            return manager.CreateExecutionContextInternal(query, parameters);
        }

        private object ExecuteDataSource(EntityQuery query) {
            DataSourceExecutionContext context = CreateExecutionContext(query, new object[0]);
            return ExecuteDataSource(query, context);
        }

        private object ExecuteDataSource(EntityQuery query, DataSourceExecutionContext context) {
            return manager.ExecuteDataSourceInternal(query, context, this.EnableQueryDataCaching);
        }

        private EntityQuery GetEntityQueryWithCheck(string queryName) {
            // The string is converted to EntityName implicitly, which splits it into namespace and
            // local name.
            EntityName name = queryName;
            EntityContainer container = entityModel.GetContainer(name.Namespace);
            if (container == null) {
                throw ThrowUtilEx.EntityContainerDoesNotExist(name.Namespace);
            }

            EntityQuery query = container.GetQuery(name.LocalName);
            if (query == null) {
                throw ThrowUtilEx.EntityQueryDoesNotExist(queryName);
            }

            // Load options are applied to each container once per context, and only for table
            // queries.
            if (query.DataSource.TypeKind == EntityDataSourceTypeKind.Table) {
                if (this.loadedContainers == null) {
                    this.loadedContainers = new List<EntityContainer>();
                }
                if (!loadedContainers.Contains(container)) {
                    var loadBehavior = this.Manager.CommonServices.GetService<IEntityLoadOptionsBehavior>();
                    if (loadBehavior != null) {
                        loadBehavior.ApplyBehavior(this.EntityProvider, container);
                    }
                    loadedContainers.Add(container);
                }
            }
            return query;
        }

        private static void EnsureTableQuery(EntityQuery query) {
            if (!IsTableQuery(query)) {
                throw ThrowUtilEx.EntityQueryDoesNotSupportLinq(query.Name.LocalName);
            }
        }

        private static bool IsTableQuery(EntityQuery query) {
            return query.DataSource.TypeKind == EntityDataSourceTypeKind.Table;
        }
    }
}
