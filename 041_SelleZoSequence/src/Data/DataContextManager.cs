namespace SelleZo.Sequence.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using SelleZo.Sequence.Data.Caching;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Represents a manager for managing the data-context or group of data-contexts 
    /// that are grouped in the context of a data-model that represents a business model.
    /// </summary>
    public class DataContextManager : IDisposable
    {
        #region Fields

        private IEntityModelWorkspace workspace;
        private HybridDictionary dataContexts;
        private IServiceProvider serviceProvider;
        private bool disposed;
        private DataContextCommonServices commonServices;
        private DataModel primaryModel;

        private object dataContextCommonServicesLockObject = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes new instance of DataContextManager class using the specified primary data-model and service provider.
        /// </summary>
        /// <param name="primaryModel">The primary data-model that resembles the context for the manager.</param>
        /// <param name="serviceProvider">The service provider</param>
        public DataContextManager(DataModel primaryModel, IServiceProvider serviceProvider)
        {
            this.primaryModel = primaryModel;
            this.serviceProvider = serviceProvider;

            // A null service provider is accepted here and only leaves workspace unset.
            if (this.serviceProvider != null)
            {
                this.workspace = (IEntityModelWorkspace)this.serviceProvider.GetService(typeof(IEntityModelWorkspace));
            }

            this.dataContexts = new HybridDictionary();
        }

        #endregion

        #region Destructors

        /// <summary>
        /// Ensures all unmanaged resources are released before the manager is swept away by the GC.
        /// </summary>
        ~DataContextManager()
        {
            this.Dispose(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a set of common services that are shared across all contexts managed by this manager.
        /// </summary>
        public DataContextCommonServices CommonServices
        {
            get
            {
                EnsureCommonServices();

                return this.commonServices;
            }
        }

        internal DataModel PrimaryModel
        {
            get { return primaryModel; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the primary data-context. If there is no primary data-model, then this method returns null.
        /// </summary>
        /// <returns>The data-context associated with the primary data-model or null if there is no primary data-model.</returns>
        public DataContext GetDataContext()
        {
            // Without a primary model no context is created, and callers get null rather than an
            // exception.
            if (this.primaryModel == null)
            {
                return null;
            }

            return this.GetDataContext(this.primaryModel);
        }

        /// <summary>
        /// Gets the data-context for a specified entity data-model.
        /// </summary>
        /// <param name="model">The entity data-model for which the data-context should be created.</param>
        /// <returns>The newly created data-context for the specified entity data-model.</returns>
        /// <exception cref="ArgumentNullException">If the given data-model is null then exception is thrown.</exception>
        public DataContext GetDataContext(DataModel model)
        {
            Guard.ArgumentNotNull("model", model);

            // Contexts are cached per model key. The first request creates the context and later
            // requests return the same instance until disposal.
            DataContext dataContext = this.dataContexts[model] as DataContext;

            if (dataContext == null)
            {
                dataContext = this.CreateDataContext(model);
                this.dataContexts[model] = dataContext;
            }

            return dataContext;
        }

        /// <summary>
        /// Saves all data-context changes to the underlined data-sources.
        /// </summary>
        public virtual void SubmitChanges()
        {
            var changeSet = new List<IEntityContext>();

            foreach (DataContext dataContext in this.dataContexts.Values)
            {
                if (dataContext.EntityContext != null)
                {
                    changeSet.Add(dataContext.EntityContext);
                }
            }

            // The executor is not invoked when no context has an entity context.
            if (changeSet.Count > 0)
            {
                this.SubmitChanges(changeSet);
            }
        }

        /// <summary>
        /// Saves the changes of selection data-contexts to the underlined data-sources.
        /// </summary>
        /// <param name="contexts">An array of data-contexts whose changes should be flushed to the underlined data-sources.</param>
        public virtual void SubmitChanges(params DataContext[] contexts)
        {
            // A null array is a no-op, and null entries are skipped.
            if (contexts == null)
            {
                return;
            }

            var changeSet = new List<IEntityContext>();

            foreach (DataContext dataContext in contexts)
            {
                if (dataContext != null)
                {
                    // A context from another manager throws while the change set is still being
                    // collected, so nothing is submitted if any context is foreign.
                    if (this != dataContext.Manager)
                    {
                        throw ThrowUtilEx.DataContextDoesNotBelongToDataContextManager(dataContext.EntityModel.DefaultContainer.Namespace);
                    }

                    if (dataContext.EntityContext != null)
                    {
                        changeSet.Add(dataContext.EntityContext);
                    }
                }
            }

            if (changeSet.Count > 0)
            {
                this.SubmitChanges(changeSet);
            }
        }

        /// <summary>
        /// Clears all changes provided to this manager without actually flusing them to the underlined data-sources.
        /// </summary>
        public virtual void ClearChanges()
        {
            foreach (DataContext dataContext in this.dataContexts.Values)
            {
                if (dataContext.EntityContext != null)
                {
                    dataContext.EntityContext.ClearChanges();
                }
            }
        }

        /// <summary>
        /// Clears all changes of the provided data-contexts without actually flushing them to the underlined data-sources.
        /// </summary>
        /// <param name="contexts">An array of data-contextct whose changes should be cleared.</param>
        public virtual void ClearChanges(params DataContext[] contexts)
        {
            if (contexts == null)
            {
                return;
            }

            foreach (DataContext dataContext in contexts)
            {
                if (dataContext != null)
                {
                    // Unlike the submit overload, contexts earlier in the array have already been
                    // cleared when a foreign context throws here.
                    if (this != dataContext.Manager)
                    {
                        throw ThrowUtilEx.DataContextDoesNotBelongToDataContextManager(dataContext.EntityModel.DefaultContainer.Namespace);
                    }

                    if (dataContext.EntityContext != null)
                    {
                        dataContext.EntityContext.ClearChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Cleanes up all the resources allocated/used by this data-context manger.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Creates data-context manager instance for a specified entity namespace.
        /// </summary>
        /// <param name="ns">The namespace for which the data-context manager instance should be created.</param>
        /// <param name="serviceProvider">The service provider</param>
        /// <returns></returns>
        public static DataContextManager CreateDataContextManager(EntityNamespace ns,
            IServiceProvider serviceProvider)
        {
            // The service provider must be non-null and supply IEntityDataModelService, or this
            // line fails before a manager exists.
            return CreateDataContextManager(((IEntityDataModelService)serviceProvider.GetService(typeof(IEntityDataModelService))).GetDataModel(ns), serviceProvider);
        }

        /// <summary>
        /// Creates data-context manager instance for a specified primary domain-model.
        /// </summary>
        /// <param name="primaryModel">The primary data-model for the target data-context manager instance.</param>
        /// <param name="serviceProvider">The service provider</param>
        /// <returns></returns>
        public static DataContextManager CreateDataContextManager(DataModel primaryModel,
            IServiceProvider serviceProvider)
        {
            return new DataContextManager(primaryModel, serviceProvider);
        }

        /// <summary>
        /// Creates data-context instance for a specified entity namespace.
        /// This method should only be used when only one data-context is expected to be used.
        /// For multiple data-context usage scenario should use <see cref="CreateDataContextManager(EntityNamespace, IServiceProvider)"/> method.
        /// </summary>
        /// <param name="ns">The namespace for which the data-context  instance should be created.</param>
        /// <param name="serviceProvider">The service provider</param>
        /// <returns></returns>
        public static DataContext CreateDataContext(EntityNamespace ns,
            IServiceProvider serviceProvider)
        {
            // The manager created here is not returned. It stays reachable only through the
            // returned context's Manager. The result is null when the namespace maps to no model.
            return CreateDataContextManager(ns, serviceProvider).GetDataContext();
        }

        /// <summary>
        /// Creates data-context instance for a specified primary domain-model.
        /// This method should only be used when only one data-context is expected to be used.
        /// For multiple data-context usage scenario should use <see cref="CreateDataContextManager(DataModel, IServiceProvider)"/> method.
        /// </summary>
        /// <param name="primaryModel">The primary domain-model for the target data-context instance.</param>
        /// <param name="serviceProvider">The service provider</param>
        /// <returns></returns>
        public static DataContext CreateDataContext(DataModel primaryModel, IServiceProvider serviceProvider)
        {
            return CreateDataContextManager(primaryModel, serviceProvider).GetDataContext();
        }

        internal IEntityProvider CreateQueryProviderInternal(EntityModel model)
        {
            return this.CreateQueryProvider(model);
        }

        internal DataSourceExecutionContext CreateExecutionContextInternal(EntityQuery queryType, params object[] parameters)
        {
            this.EnsureCommonServices();

            var executionContext = new DataSourceExecutionContext();
            executionContext.AllowDefaultValuesOverrides = true;
            var queryParameters = new EntityQueryParametersDictionary(queryType);
            this.FillInParameters(queryType, executionContext.ExecutionParameters, queryParameters, parameters);

            var query = (RuntimeExpression)this.commonServices.GetService<RuntimeExpression>();
            if (query != null)
            {
                // The shared RuntimeExpression is cloned, so setting this call's parameters as its
                // input leaves the shared instance untouched.
                query = query.Clone();
                query.SetInput(queryParameters);
                executionContext.ExpressionParameters.Add(query);
            }

            return executionContext;
        }

        internal object ExecuteDataSourceInternal(EntityQuery query, DataSourceExecutionContext context, bool allowCaching)
        {
            IDataSourceDefinition dataSourceDefinition = query.DataSource.UnderlinedDataSource;
            // The data source is resolved before caching is considered, so a missing definition
            // throws even for cached queries.
            if (dataSourceDefinition == null) // must have a definition, even if it's dummy value.
            {
                throw ThrowUtilEx.EntityQueryDataSourceDoesNotExist(query.Name.LocalName);
            }

            IDataSourceExecutor executor = dataSourceDefinition.GetExecutor();

            // Caching needs all three: the caller allows it, the query's policy enables it, and a
            // cache is registered. The executor is then wrapped, not replaced.
            if (allowCaching && query.CachePolicy.Enabled)
            {
                IEntityMemoryCache cache = this.CommonServices.GetService<IEntityMemoryCache>();
                if (cache != null)
                {
                    executor = new CacheDataSourceExecutor(executor, query, cache);
                }
            }

            return executor.Execute(context);
        }

        internal object ExecuteExpressionInternal(string expression, object dataItem)
        {
            return this.ExecuteExpressionInternal(expression, dataItem, null);
        }

        internal object ExecuteExpressionInternal(string expression, object dataItem, IDictionary<string, object> parameters)
        {
            return this.CommonServices.GetService<IExpressionEvaluator>().Evaluate(expression, dataItem, parameters);
        }

        protected virtual DataContextCommonServices CreateCommonServices()
        {
            return new DataContextCommonServices(serviceProvider);
        }

        /// <summary>
        /// Creates a new instance of the query provider to be used for model-data binding in the data-context.
        /// </summary>
        /// <param name="model">The model for which the query provider instance should be created.</param>
        /// <returns>The newly created entity query provider instance.</returns>
        protected virtual IEntityProvider CreateQueryProvider(EntityModel model)
        {
            var context = new LinqDataSourceExecutionContext();
            context.Model = model;
            context.LoadOptions = new EntityLoadOptions(model);
            // Building the provider forces the common services to be created first.
            context.CommonServices = new EntityCommonServices(this.CommonServices);

            return ((IEntityProvider)LinqDataSourceExecutorFactory.CreateInstance().Execute(context));
        }

        /// <summary>
        /// Cleans up the managed/unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// TRUE indicates this method is called from the IDisposable.Dispose(); 
        /// otherwise from destructor.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Contexts are disposed only through Dispose(). The finalizer path does nothing, and a
            // second Dispose() call is a no-op.
            if (disposing && !this.disposed)
            {
                foreach (var dataContext in this.dataContexts.Values)
                {
                    ((DataContext)dataContext).Dispose();
                }

                this.disposed = true;
            }
        }

        private DataContext CreateDataContext(DataModel model)
        {
            // The model must be an EntityDataModel. Any other DataModel fails this cast.
            return this.CreateDataContext((EntityDataModel)model);
        }

        private DataContext CreateDataContext(EntityDataModel dataModel)
        {
            // workspace is null when the manager was built without a service provider, and it is
            // passed on as null.
            return new DataContext(this, dataModel.EntityModelFactory.GetModel(workspace));
        }

        private void SubmitChanges(IEnumerable<IEntityContext> changeSet)
        {
            var linqDsExecutionContext = new LinqDataSourceExecutionContext();
            linqDsExecutionContext.Operation = LinqDataSourceOperation.SubmitChanges;
            // The change set is copied into an array before execution.
            linqDsExecutionContext.ChangeSet = changeSet.ToArray();
            // This wraps the service provider directly rather than CommonServices, so the defaults
            // added in EnsureCommonServices are not handed to the submit operation.
            linqDsExecutionContext.CommonServices = new EntityCommonServices(this.serviceProvider);

            LinqDataSourceExecutorFactory.CreateInstance().Execute(linqDsExecutionContext);
        }

        private void EnsureCommonServices()
        {
            if (this.commonServices == null)
            {
                // Ensure no other thread is accessing dataContextCommonServicesLockObject
                lock (this.dataContextCommonServicesLockObject)
                {
                    // Double-checked creation. The set is fully built and made read-only before it
                    // is assigned to the field, so a thread that sees a non-null field never sees
                    // a half-filled set. Every default below must be added before MakeReadOnly.
                    if (this.commonServices == null)
                    {
                        // An override of CreateCommonServices that returns null still gets a
                        // default set built from the same service provider.
                        DataContextCommonServices newCommonServices = this.CreateCommonServices();
                        if (newCommonServices == null)
                        {
                            newCommonServices = new DataContextCommonServices(this.serviceProvider);
                        }

                        RuntimeExpression expression = (RuntimeExpression)newCommonServices.GetService<RuntimeExpression>();
                        if (expression == null)
                        {
                            expression = RuntimeExpression.Create();
                            newCommonServices.AddService(expression);
                        }

                        IExpressionEvaluator expressionEvaluator = (IExpressionEvaluator)newCommonServices.GetService<IExpressionEvaluator>();
                        if (expressionEvaluator == null)
                        {
                            // The fallback evaluator is built over the same RuntimeExpression that
                            // is registered above. It is added under both the interface and the
                            // concrete type so that a lookup by either finds one instance.
                            expressionEvaluator = new ExpressionEvaluator(expression);
                            newCommonServices.AddService<IExpressionEvaluator>((IExpressionEvaluator)expressionEvaluator);
                            newCommonServices.AddService<ExpressionEvaluator>((ExpressionEvaluator)expressionEvaluator);
                        }

                        IEntityLoadOptionsBehavior loadOptionsBehavior = (IEntityLoadOptionsBehavior)newCommonServices.GetService<IEntityLoadOptionsBehavior>();
                        if (loadOptionsBehavior == null)
                        {
                            loadOptionsBehavior = new EntityLoadOptionsBehavior();
                            newCommonServices.AddService(loadOptionsBehavior);
                        }

                        IEntityMemoryCacheManager cacheManager = (IEntityMemoryCacheManager)newCommonServices.GetService<IEntityMemoryCacheManager>();

                        if (cacheManager != null)
                        {
                            // The default cache is registered only when a cache manager is
                            // present. Without one, ExecuteDataSourceInternal finds no
                            // IEntityMemoryCache and runs the query uncached.
                            newCommonServices.AddService(typeof(IEntityMemoryCache), cacheManager.DefaultCache);
                        }

                        // No services can be added after this point, so every fallback above must
                        // already be in place.
                        newCommonServices.MakeReadOnly();
                        this.commonServices = newCommonServices;
                    }
                }
            }
        }

        private void FillInParameters(EntityQuery query,
            IDictionary<string, object> executionParameters, EntityQueryParametersDictionary queryParameters,
            object[] parameters)
        {
            if (query.IsParameterizable)
            {
                int requiredParameterCount = query.Parameters.Count;
                if (requiredParameterCount > 0)
                {
                    // When the query declares parameters, the caller must pass exactly one
                    // argument per declared parameter, out parameters included. For example, 3
                    // declared and 2 passed throws.
                    if ((parameters == null) || (parameters.Length != requiredParameterCount))
                    {
                        throw ThrowUtilEx.EntityQueryParametersCountMismatch(query.Name.LocalName);
                    }

                    EntityTimeZoneInfo tzi = null;
                    bool tziChecked = false;

                    for (var i = 0; i < requiredParameterCount; i++)
                    {
                        EntityParameter parameter = query.Parameters[i];
                        object value = null;

                        if (parameter.IsIn)
                        {
                            object pvalue = parameters[i];

                            if (pvalue == null)
                            {
                                // A null argument becomes the default of the parameter's CLR type,
                                // e.g. 0 for int and null for a reference or nullable type.
                                value = TypeUtil.GetDefaultValue(parameter.ClrType);
                            }
                            else
                            {
                                if (!TypeUtil.TryConvertValue(pvalue, parameter.ClrType, out value))
                                {
                                    throw ThrowUtilEx.EntityQueryParameterValueIsInvalid(query.Name.LocalName, parameter.Name);
                                }
                            }

                            if ((value != null) && (parameter.TypeKind == EntityTypeKind.DateTime))
                            {
                                // The time-zone service is looked up at most once per call, and
                                // only when a non-null DateTime value is met. tziChecked separates
                                // "not yet looked up" from "looked up and absent".
                                if (!tziChecked)
                                {
                                    tzi = this.CommonServices.GetService<EntityTimeZoneInfo>();
                                    tziChecked = true;
                                }

                                if (tzi != null)
                                {
                                    DateTime dt = tzi.ConvertFrom((DateTime)value);
                                    if (TypeUtil.IsNullableType(parameter.ClrType))
                                    {
                                        value = dt;
                                    }
                                    else
                                    {
                                        value = dt;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-input parameters always get the type default and never undergo
                            // time-zone conversion. The argument at their position is ignored.
                            value = TypeUtil.GetDefaultValue(parameter.ClrType);
                        }

                        // Each value is stored twice: under the data-source name for execution and
                        // under the entity name for expression input.
                        executionParameters[parameter.DataSourceName] = value;
                        queryParameters[parameter.Name] = value;
                    }
                }
                else if ((parameters != null) && (parameters.Length > 0))
                {
                    throw ThrowUtilEx.EntityQueryParametersCountMismatch(query.Name.LocalName);
                }
            }
        }

        #endregion
    }
}
