/*
 * Keeps a workspace of entity data models and serves them by namespace. Models come from three
 * places: XML resources embedded in an assembly, rows of a "DataModels" database table, and
 * external models built from the live schema of a database table. Models that have been loaded are
 * attached to a shared context keyed by namespace, which acts as the cache, and lookups go through
 * that context before reading the database. Writes serialize a model into its row inside a
 * transaction scope and then broadcast a notification message. Every instance, this one included,
 * handles those messages by detaching stale models or signalling entity caches. OnStarted must run
 * before any other member, because it builds the context, the compiled queries and the namespace
 * providers.
 */
namespace SelleZo.Sequence.Data
{

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Transactions;
    using System.Xml;
    using Activities;
    using Caching;
    using Cryptography;
    using Diagnostics;
    using Extensions;
    using Linq;
    using Modeling;
    using Runtime;
    using Security;
    using Serialization;
    using Utility;
    using Modeling.Emit;

    /// <summary>
    /// Implements the workspace, data-model and memory-cache interfaces over one shared context
    /// field. That context is created in OnStarted and disposed in OnStopped. Lookups and changes
    /// reach it through GetDataModel, ReplaceContext and the notification handler, which all lock
    /// on the context object itself.
    /// </summary>
    internal sealed class EntityModelWorkspaceService : WorkflowEngineService, IEntityModelWorkspace, IEntityDataModelService, IEntityMemoryCacheManager
    {
        #region Internal Types
        /// <summary>
        /// Context holding the attached EntityModelWorkspaceDataModel elements. GetKey indexes them
        /// by namespace for Search and SearchAll.
        /// </summary>
        private sealed class EntityModelWorkspaceDataModelContext : WorkflowContext
        {
            private bool disposed;

            /// <summary>
            /// Lock used only by Dispose; other code in the service locks on the context instance
            /// instead.
            /// </summary>
            private object lockObj = new object();

            internal EntityModelWorkspaceDataModelContext(IServiceProviderEx provider, SystemDataManager systemDataManager)
                : base(provider, systemDataManager, GetKey)
            {

            }

            /// <summary>
            /// Key selector passed to the base constructor. It casts unconditionally, so only
            /// EntityModelWorkspaceDataModel elements may be attached to this context.
            /// </summary>
            private static object GetKey(WorkflowElement dataModel)
            {
                return ((EntityModelWorkspaceDataModel)dataModel).Namespace;
            }

            /// <summary>
            /// Detaches every element before the base dispose runs. The disposed flag makes a
            /// second call skip the detach step.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (!this.disposed)
                {
                    if (disposing)
                    {
                        lock (this.lockObj)
                        {
                            // ToList takes a snapshot, so detaching elements does not change the
                            // sequence being enumerated.
                            WorkflowContextHelper.DetachContext(this, this.WorkflowElements.ToList());
                        }
                    }

                    this.disposed = true;
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Holds a timestamp together with a namespace list.
        /// </summary>
        private class NamespacesLoadContext
        {
            public DateTime LastModified { get; }

            public IEnumerable<EntityNamespace> Namespaces { get; }

            public NamespacesLoadContext(DateTime lastModified, IEnumerable<EntityNamespace> namespaces)
            {
                LastModified = lastModified;
                Namespaces = namespaces;
            }
        }

        /// <summary>
        /// Attaches or detaches a group of elements inside a single context Batch call, rather than
        /// one change at a time.
        /// </summary>
        private static class WorkflowContextHelper
        {
            public static void AttachContext(WorkflowContext context, IEnumerable<WorkflowElement> workflowElements)
            {
                context.Batch(delegate
                {
                    foreach (WorkflowElement workflowElement in workflowElements)
                    {
                        workflowElement.AttachContext(context);
                    }
                });
            }

            public static void DetachContext(WorkflowContext context, IEnumerable<WorkflowElement> workflowElements)
            {
                context.Batch(delegate
                {
                    foreach (WorkflowElement workflowElement in workflowElements)
                    {
                        workflowElement.DetachContext();
                    }
                });
            }
        }

        /// <summary>
        /// Lists namespaces whose scheme is exactly "user". The database filter tests the stored
        /// namespace string for the "user:" prefix, so the scheme must be followed directly by a
        /// colon.
        /// </summary>
        private class UserNamespacesProvider : NamespacesProvider
        {
            public UserNamespacesProvider(EntityModelWorkspaceDataModelContext context, Func<DataContext> createDataContext) : base(context, createDataContext)
            {

            }

            public override bool FilterNamespace(EntityNamespace ns)
            {
                // Exact match: a scheme such as "user.x" is not treated as a user namespace.
                return ns.Scheme == UserNamespacePrefix;
            }

            protected override Expression<Func<IDataRow, bool>> GetDataModelsQueryWhereExpression()
            {
                return r => r.Field<string>("Namespace").StartsWith("user:");
            }
        }

        /// <summary>
        /// Lists external namespaces. The scheme only has to start with "ext", so "ext" and
        /// "ext.Sales" both match, and the part after the dot names a connection.
        /// </summary>
        private class ExternalNamespacesProvider : NamespacesProvider
        {
            public ExternalNamespacesProvider(EntityModelWorkspaceDataModelContext context, Func<DataContext> createDataContext) : base(context, createDataContext)
            {

            }

            public override bool FilterNamespace(EntityNamespace ns)
            {
                // Prefix test, so GetDataModel and the create and delete methods accept
                // connection-qualified schemes too.
                return ns.Scheme.StartsWith(ExternalNamespacePrefix);
            }

            protected override Expression<Func<IDataRow, bool>> GetDataModelsQueryWhereExpression()
            {
                return r => r.Field<string>("Namespace").StartsWith(ExternalNamespacePrefix);
            }
        }

        /// <summary>
        /// Base class for reading namespace strings from the "DataModels" table. Each subclass
        /// supplies the row filter used in the database query and the in-memory FilterNamespace
        /// test used on a single namespace.
        /// </summary>
        private abstract class NamespacesProvider
        {
            /// <summary>
            /// Compiled once per provider. It takes a DataContext and yields the "Namespace" column
            /// of the rows that pass the subclass filter.
            /// </summary>
            private readonly Func<DataContext, IEnumerable<string>> dataModelsQuery;
            private readonly Func<DataContext> createDataContext;
            private readonly EntityModelWorkspaceDataModelContext context;

            protected abstract Expression<Func<IDataRow, bool>> GetDataModelsQueryWhereExpression();

            public abstract bool FilterNamespace(EntityNamespace ns);

            /// <summary>
            /// The context argument is stored but not read by any member of this class. The
            /// data-context factory is called again for each GetNamespaces call.
            /// </summary>
            public NamespacesProvider(EntityModelWorkspaceDataModelContext context, Func<DataContext> createDataContext)
            {
                this.context = context;
                var dataContextParameter = Expression.Parameter(typeof(DataContext), "dataContext");
                
                // Builds, by reflection, the tree for
                // dataContext.GetDataQuery("DataModels").Where(filter).Select(r =>
                // r.Field<string>("Namespace")).AsEnumerable(). Each Single call selects exactly
                // one overload by name, generic arity and parameter types, and throws if zero or
                // several match. The filter is a call to GetDataModelsQueryWhereExpression on this
                // instance, so the virtual method chooses the subclass predicate.
                dataModelsQuery = CompiledQuery.Compile(Expression.Lambda<Func<DataContext, IEnumerable<string>>>(
                    Expression.Call(null,
                        typeof(Enumerable).GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                            .Single(m =>
                                m.Name == "AsEnumerable" && m.IsGenericMethodDefinition && m.IsStatic == true &&
                                m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 1 &&
                                m.ReturnType == typeof(IEnumerable<>).MakeGenericType(m.GetGenericArguments()[0]) &&
                                m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[]
                                {
                                    typeof(IEnumerable<>).MakeGenericType(m.GetGenericArguments()[0])})).MakeGenericMethod(typeof(string)),
                        Expression.Call(null,
                            typeof(Queryable).GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                            .Single(m =>
                                m.Name == "Select" && m.IsGenericMethodDefinition && m.IsStatic == true &&
                                m.GetGenericArguments().Length == 2 && m.GetParameters().Length == 2 &&
                                m.ReturnType == typeof(IQueryable<>).MakeGenericType(m.GetGenericArguments()[1]) &&
                                m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[]
                                {
                                    typeof(IQueryable<>).MakeGenericType(m.GetGenericArguments()[0]),
                                    typeof(Expression<>).MakeGenericType(typeof(Func<,>).MakeGenericType(m.GetGenericArguments()[0], m.GetGenericArguments()[1]))})).MakeGenericMethod(typeof(IDataRow), typeof(string)),
                            Expression.Call(null,
                                typeof(Queryable).GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                            .Single(m =>
                                m.Name == "Where" && m.IsGenericMethodDefinition && m.IsStatic == true &&
                                m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 2 &&
                                m.ReturnType == typeof(IQueryable<>).MakeGenericType(m.GetGenericArguments()[0]) &&
                                m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[]
                                {
                                    typeof(IQueryable<>).MakeGenericType(m.GetGenericArguments()[0]),
                                    typeof(Expression<>).MakeGenericType(typeof(Func<,>).MakeGenericType(m.GetGenericArguments()[0], typeof(bool)))})).MakeGenericMethod(typeof(IDataRow)),
                                Expression.Call(dataContextParameter,
                                    typeof(DataContext).GetMethod("GetDataQuery", new [] { typeof(string) }),
                                    Expression.Constant("DataModels")),
                                Expression.Call(Expression.Constant(this), typeof(NamespacesProvider).GetMethod("GetDataModelsQueryWhereExpression", BindingFlags.Instance | BindingFlags.NonPublic))),
                                Expression.Quote(((Expression<Func<IDataRow, string>>)((r) => r.Field<string>("Namespace"))))
                            )
                        ), dataContextParameter));

                this.createDataContext = createDataContext;
            }

            /// <summary>
            /// Opens a new data context and a ReadUncommitted scope, reads all matching namespace
            /// strings, and converts each one with the EntityNamespace cast.
            /// </summary>
            public IEnumerable<EntityNamespace> GetNamespaces()
            {
                using (var dataContext = createDataContext())
                {
                    // With TransactionScopeOption.Required, this joins an existing ambient
                    // transaction instead of starting a new one.
                    using (var scope = TransactionScopeHelper.CreateUncommitted())
                    {
                        // ToList runs the query inside the scope and the open data context, before
                        // both are disposed. It also makes the returned sequence independent of
                        // them.
                        var model = dataModelsQuery(dataContext).Select(r => (EntityNamespace)r).ToList();
                        scope.Complete();
                        return model;
                    }
                }
            }
        }

        /// <summary>
        /// Builds TransactionScope instances with TransactionScopeOption.Required, a timeout equal
        /// to the database CommandTimeout, and a chosen isolation level.
        /// </summary>
        private static class TransactionScopeHelper
        {
            /// <summary>
            /// CommandTimeout is read as seconds. For example, a value of 30 gives a 30-second
            /// transaction timeout.
            /// </summary>
            private static TransactionOptions CreateTransactionOptions()
            {
                return new TransactionOptions
                {
                    Timeout = TimeSpan.FromSeconds(ConfigUtil.GetDatabase().CommandTimeout)
                };
            }

            private static TransactionScope CreateTransactionScope(TransactionOptions options)
            {
                // Required joins an ambient transaction if one exists. System.Transactions rejects
                // joining when the requested isolation level differs from the ambient one.
                return new TransactionScope(TransactionScopeOption.Required, options);
            }
            /// <summary>
            /// Used for reads (namespace lists and model rows), which may see uncommitted rows.
            /// </summary>
            public static TransactionScope CreateUncommitted()
            {
                var options = CreateTransactionOptions();
                options.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
                return CreateTransactionScope(options);
            }

            /// <summary>
            /// Used for every insert, update and delete of model rows.
            /// </summary>
            public static TransactionScope CreateCommitted()
            {
                var options = CreateTransactionOptions();
                options.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
                return CreateTransactionScope(options);
            }
        }
        #endregion

        /// <summary>
        /// Shared workspace cache of attached models, keyed by namespace. It is assigned in
        /// OnStarted and disposed in OnStopped.
        /// </summary>
        private EntityModelWorkspaceDataModelContext context;

        /// <summary>
        /// Assembly whose embedded resources are registered when the service starts.
        /// </summary>
        internal const string SelleZoSequenceDataAssembly = "SelleZo.Sequence.Data, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        public const string SystemNamespacePrefix       = "sys";
        public const string UserNamespacePrefix         = "user";
        public const string ExternalNamespacePrefix     = "ext";
        /// <summary>
        /// Scheme "sys.internal". The Reload handling skips it, along with "sys", so those models
        /// stay attached.
        /// </summary>
        public const string SystemIntenalNamespacePrefix= SystemNamespacePrefix + ".internal";
        public const string WorkflowNamespacePrefix     = "wf";

        /// <summary>
        /// Compiled query that returns the "DataModels" rows whose Namespace equals the given
        /// string exactly. It is built in OnStarted.
        /// </summary>
        private Func<DataContext, string, IEnumerable<IDataRow>> dataModelsByNamespaceQuery;
        /// <summary>
        /// Model used by CreateDataContext to open every data context of this service.
        /// </summary>
        private DataModel dataModelsQueryDataModel;
        private NamespacesProvider userNamespacesProvider;
        private NamespacesProvider externalNamespacesProvider;
        private bool disposed;
        /// <summary>
        /// Created lazily by the DefaultCache getter and disposed in Dispose.
        /// </summary>
        private IEntityMemoryCache defaultCache;

        #region Constructors
        internal EntityModelWorkspaceService()
            : base()
        {

        }
        #endregion

        #region WorkflowEngineService Overrides
        /// <summary>
        /// The order of these steps matters. The context must exist before RegisterDataModel locks
        /// and attaches to it. The providers must exist before GetDataModel calls
        /// externalNamespacesProvider.FilterNamespace. dataModelsQueryDataModel is set last, and
        /// CreateDataContext depends on it.
        /// </summary>
        protected internal override void OnStarted()
        {
            base.OnStarted();

            var workflowDefinitionService =
                Engine.GetService<IWorkflowDefinitionService>();

            // The workflow definition service's DataManager is handed to the context.
            context = new EntityModelWorkspaceDataModelContext(Engine, workflowDefinitionService.DataManager);

            var dataAssembly = Assembly.Load(SelleZoSequenceDataAssembly);
            RegisterDataModel(dataAssembly);

            // Subscribes to notifications so that messages from this and other instances keep the
            // cache in sync. When no notification service is registered, no synchronization takes
            // place.
            var notificationService = Engine.GetService<INotificationService>();
            if (notificationService != null)
            {
                notificationService.Receive += OnNotificationReceive;
            }


            var dataContextParameter = Expression.Parameter(typeof(DataContext), "dataContext");
            var namevalue = Expression.Parameter(typeof(string), "namepace");
            var rowParameter = Expression.Parameter(typeof(IDataRow), "r");
            
            // Builds, by reflection, the tree for dataContext.GetDataQuery("DataModels").Where(r
            // => r.Field<string>("Namespace") == namespace).AsEnumerable(). The parameters are the
            // data context and the namespace string. Field<T> is resolved on IDataRow as the one
            // generic instance method that takes a single string and returns T.
            dataModelsByNamespaceQuery = CompiledQuery.Compile(Expression.Lambda<Func<DataContext, string, IEnumerable<IDataRow>>>(
                Expression.Call(null,
                    typeof(Enumerable).GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                        .Single(m =>
                            m.Name == "AsEnumerable" && m.IsGenericMethodDefinition && m.IsStatic == true &&
                            m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 1 &&
                            m.ReturnType == typeof(IEnumerable<>).MakeGenericType(m.GetGenericArguments()[0]) &&
                            m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] {
                                typeof(IEnumerable<>).MakeGenericType(m.GetGenericArguments()[0])})).MakeGenericMethod(typeof(IDataRow)), new Expression[] {
                        Expression.Call(null,
                            typeof(Queryable).GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                            .Single(m =>
                                m.Name == "Where" && m.IsGenericMethodDefinition && m.IsStatic == true &&
                                m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 2 &&
                                m.ReturnType == typeof(IQueryable<>).MakeGenericType(m.GetGenericArguments()[0]) &&
                                m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[]
                                {
                                    typeof(IQueryable<>).MakeGenericType(m.GetGenericArguments()[0]),
                                    typeof(Expression<>).MakeGenericType(typeof(Func<,>).MakeGenericType(m.GetGenericArguments()[0], typeof(bool)))})).MakeGenericMethod(typeof(IDataRow)),
                            Expression.Call(dataContextParameter,
                                typeof(DataContext).GetMethod("GetDataQuery", new [] { typeof(string) }),
                                Expression.Constant("DataModels")),
                            Expression.Quote(Expression.Lambda<Func<IDataRow, bool>>(
                                Expression.Equal(
                                    Expression.Call(rowParameter,
                                        typeof(IDataRow).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                                            .Single(m =>
                                                m.Name == "Field" && m.IsGenericMethodDefinition && m.IsStatic == false &&
                                                m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 1 &&
                                                m.ReturnType == m.GetGenericArguments()[0] &&
                                                m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(string) })).MakeGenericMethod(typeof(string)),
                                        Expression.Constant("Namespace")),
                                    namevalue),
                                rowParameter))
                        )
                    }), dataContextParameter, namevalue));

            // The providers receive CreateDataContext as a delegate, so each GetNamespaces call
            // opens a fresh data context.
            this.userNamespacesProvider = new UserNamespacesProvider(this.context, this.CreateDataContext);
            this.externalNamespacesProvider = new ExternalNamespacesProvider(this.context, this.CreateDataContext);


            // Resolved through GetDataModel, which reaches this point only after the providers
            // above exist. Its "sys.internal" scheme is neither external nor "wf", so GetDataModel
            // takes the non-external path.
            dataModelsQueryDataModel = GetDataModel((EntityNamespace)"sys.internal:DataModels");

        }


        /// <summary>
        /// Reverses OnStarted: unsubscribes from notifications, then disposes the context, which
        /// detaches every model.
        /// </summary>
        protected internal override void OnStopped()
        {
            base.OnStopped();

            var notificationService = Engine.GetService<INotificationService>();
            if (notificationService != null)
            {
                notificationService.Receive -= OnNotificationReceive;
            }
            this.context.Dispose();
        }

        /// <summary>
        /// Releases only the lazily created default cache. The context is released in OnStopped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing && this.defaultCache != null)
                {
                    this.defaultCache.Dispose();
                }
                this.disposed = true;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Ignores every message that is not an EntityModelWorkspaceNotificationMessage.
        /// </summary>
        private void OnNotificationReceive(object sender, NotificationEventArgs e)
        {
            var message = e.Message as EntityModelWorkspaceNotificationMessage;
            if (message != null)
            {
                this.SynchronizeChanges(message);
            }
        }

        /// <summary>
        /// Applies a change message to the local cache. Schema changes and deletions detach one
        /// model, so the next GetDataModel reloads it from the database. Reload detaches every
        /// model except the "sys" and "sys.internal" ones. DataChanged signals the cache monitor of
        /// one query's data source.
        /// </summary>
        private void SynchronizeChanges(EntityModelWorkspaceNotificationMessage msg)
        {
            switch (msg.ChangeAction)
            {
                // Search returns null when the namespace is not attached, and then nothing needs
                // detaching.
                case EntityModelWorkspaceChangeAction.TableSchemaChanged:
                case EntityModelWorkspaceChangeAction.TableDeleted:
                    lock (context)
                    {
                        var workflowElement = context.Search(msg.Namespace);
                        if (workflowElement != null)
                        {
                            workflowElement.DetachContext();
                        }
                    }
                    break;
                // ToList fixes the selection before the detach changes the context contents.
                case EntityModelWorkspaceChangeAction.Reload:
                    lock (context)
                    {
                        var dataModels = this.context.WorkflowElements.OfType<EntityModelWorkspaceDataModel>().Where(dm => dm.Namespace.Scheme != SystemIntenalNamespacePrefix && dm.Namespace.Scheme != SystemNamespacePrefix).ToList();
                        WorkflowContextHelper.DetachContext(this.context, dataModels);
                    }
                    break;
                // This branch takes no lock. It only reads the cached model and signals a monitor.
                case EntityModelWorkspaceChangeAction.DataChanged:
                    {
                        var dataModel = (EntityModelWorkspaceDataModel)this.context.Search(msg.Namespace);
                        if (dataModel != null)
                        {
                            // LocalName names a query in the model's default container. Only data
                            // sources that implement ICachableDataSourceDefinition and have a
                            // monitor are notified.
                            var ed = dataModel.EntityModelFactory.GetModel(this).DefaultContainer.GetQuery(msg.LocalName);
                            if (ed != null)
                            {
                                var cachedDataSource = ed.DataSource.UnderlinedDataSource as ICachableDataSourceDefinition;
                                if (cachedDataSource != null)
                                {
                                    var cacheMonitor = cachedDataSource.CacheMonitor;
                                    if (cacheMonitor != null)
                                    {
                                        cacheMonitor.NotifyChanged();
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Publishes a message through the notification service, which OnNotificationReceive also
        /// handles. When no service is registered the change stays local.
        /// </summary>
        private void NotifyChanges(EntityModelWorkspaceNotificationMessage msg)
        {
            var notificationService = Engine.GetService<INotificationService>();
            if (notificationService != null)
            {
                notificationService.Notify(msg);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Every data context of this service is built from the "sys.internal:DataModels" model
        /// resolved at startup.
        /// </summary>
        private DataContext CreateDataContext()
        {
            return DataContextManager.CreateDataContext(dataModelsQueryDataModel, Engine);
        }

        private IDataTable GetDataModelsTable(DataContext dataContext)
        {
            return dataContext.GetDataTable("DataModels");
        }

        #endregion
        
        #region IEntityModelWorkspace Implementation

        /// <summary>
        /// Throws InvalidOperationException when GetDataModel finds no model, for example a user
        /// namespace with no database row.
        /// </summary>
        public EntityContainer GetContainer(EntityNamespace ns)
        {
            var dataModel = GetDataModel(ns);
            if (dataModel == null)
            {
                throw new InvalidOperationException(string.Format(RsEx.ExDataModelNotExist, ns));
            }

            return dataModel.EntityModelFactory.GetModel(this).DefaultContainer;
        }

        public void RegisterDataModel(Assembly assembly)
        {
            Guard.ArgumentNotNull(nameof(assembly), assembly);

            RegisterDataModelFromAssembly(assembly);
        }

        /// <summary>
        /// System namespaces come only from the models attached in the context, for example those
        /// registered from assemblies. The database is not read.
        /// </summary>
        public IEnumerable<EntityNamespace> GetSystemNamespaces()
        {
            return this.GetNamespacesFromCache(scheme => scheme == SystemNamespacePrefix);
        }

        /// <summary>
        /// User and external namespaces are read from the database on each call, not from the
        /// context.
        /// </summary>
        public IEnumerable<EntityNamespace> GetUserNamespaces()
        {
            return this.userNamespacesProvider.GetNamespaces();
        }

        public IEnumerable<EntityNamespace> GetExternalNamespaces()
        {
            return this.externalNamespacesProvider.GetNamespaces();
        }

        /// <summary>
        /// Cast assumes every context element is an EntityModelWorkspaceDataModel. The result is
        /// sorted by scheme, then container, and materialized.
        /// </summary>
        private IEnumerable<EntityNamespace> GetNamespacesFromCache(Func<string, bool> schemeComparePredicate)
        {
            return context.WorkflowElements.Cast<EntityModelWorkspaceDataModel>().Where(model => schemeComparePredicate(model.Namespace.Scheme))
                .Select(model => model.Namespace).OrderBy(ns => ns.Scheme).ThenBy(ns => ns.Container).ToList();
        }

        /// <summary>
        /// Swaps in new models for their namespaces under the context lock. Old models with the
        /// same namespaces are detached before the new ones are set as owner and attached, all
        /// inside one Batch call.
        /// </summary>
        private void ReplaceContext(IEnumerable<EntityModelWorkspaceDataModel> dataModels)
        {
            IEnumerable<EntityNamespace> nss = dataModels.Select(dm => (EntityNamespace)dm.Namespace);
            lock (context)
            {
                // Lazy query: it is evaluated when the Batch delegate runs, before any new model
                // is attached.
                var oldDataModels = context.SearchAll(nss).OfType<EntityModelWorkspaceDataModel>();
                context.Batch(() =>
                {
                    foreach (var oldDataModel in oldDataModels)
                    {
                        oldDataModel.DetachContext();
                    }
                    foreach (var dataModel in dataModels)
                    {
                        dataModel.SetAsOwner();
                        dataModel.AttachContext(context);
                    }
                });
            }
        }

        /// <summary>
        /// Resolves a namespace to a model. "wf" schemes go to GetWorkflowDataModel. The attached
        /// context is searched next. On a miss, the model is loaded from the database row. For
        /// external namespaces with no row, a model is built from the table schema and stored. A
        /// non-external namespace with no row returns null.
        /// </summary>
        public EntityDataModel GetDataModel(EntityNamespace ns)
        {
            Guard.ArgumentNotNull(nameof(ns), ns);

            EntityModelWorkspaceDataModel dataModel = null;

            // Workflow models are not cached in the context; each call resolves the activity
            // again.
            if (ns.Scheme == WorkflowNamespacePrefix)
            {
                return GetWorkflowDataModel(ns);
            }

            var isExternal = this.externalNamespacesProvider.FilterNamespace(ns);
            if (isExternal)
            {
                // The segment after the first dot names the connection. For example, "ext.Sales"
                // keeps its scheme and uses connection "Sales". A second segment equal to
                // DefaultConnectionName is rewritten to plain "ext", so both spellings share one
                // cache key and one database row.
                var schemeSplitted = ns.Scheme.Split('.');
                bool useDefaultConnection = schemeSplitted.Length < 2 || schemeSplitted[1] == DbConnectionDefinition.DefaultConnectionName;

                if (useDefaultConnection && schemeSplitted.Length >= 2)
                {
                    ns = new EntityNamespace(ExternalNamespacePrefix, ns.Container);
                }
            }

            // Lock-free first lookup; the external path repeats it under the lock.
            dataModel = (EntityModelWorkspaceDataModel)context.Search(ns);

            if (dataModel == null)
            {
                if (isExternal)
                {
                    // Double-checked lookup. The second Search under the lock stops two threads
                    // from both building and persisting the same external model.
                    lock (context)
                    {
                        dataModel = (EntityModelWorkspaceDataModel)context.Search(ns);
                        if (dataModel == null)
                        {
                            var row = this.GetDataModelFromDatabase(ns);
                            if (row != null)
                            {
                                dataModel = ToDataModel(row);
                            }
                            else
                            {
                                dataModel = GetExternalDataModel(ns);
                            }
                            ReplaceContext(new [] { dataModel});
                        }
                    }
                }
                else
                {
                    // This branch has no lock, so concurrent misses may each load the row.
                    // ReplaceContext detaches whichever model was attached earlier.
                    var row = this.GetDataModelFromDatabase(ns);
                    if (row != null)
                    {
                        dataModel = ToDataModel(row);
                        ReplaceContext(new[] { dataModel });
                    }
                }
            }
            return dataModel;
        }

        /// <summary>
        /// Reads the first "DataModels" row whose Namespace equals the namespace string, or returns
        /// null.
        /// </summary>
        private IDataRow GetDataModelFromDatabase(EntityNamespace ns)
        {
            IDataRow row = null;
            using (var dataContext = CreateDataContext())
            {
                // A new ReadUncommitted scope is opened only when no ambient transaction exists.
                // Inside an ambient transaction, the query runs in that transaction as it is.
                if (Transaction.Current == null)
                {
                    using (var scope = TransactionScopeHelper.CreateUncommitted())
                    {
                        row = this.dataModelsByNamespaceQuery(dataContext, (string)ns).FirstOrDefault();

                        scope.Complete();
                    }
                }
                else
                {
                    row = this.dataModelsByNamespaceQuery(dataContext, (string)ns).FirstOrDefault();
                }
            }
            return row;
        }

        /// <summary>
        /// Writes the model's namespace and its serialized XML into the row, then runs the caller's
        /// action. The model is attached to a temporary DummyWorkflowContext during serialization
        /// and during the action, so the action can use it while it is attached.
        /// </summary>
        private void SetDataModelRow(IDataRow row, EntityDataModel dataModel, Action execution)
        {
            var sb = new StringBuilder();

            var dataModelSerializer = new DataModelSerializer();

            // The dummy context is disposed only after execution returns.
            using (var dummyCtx = new DummyWorkflowContext(context))
            {
                dataModel.SetAsOwner();
                dataModel.AttachContext(dummyCtx);

                using (XmlWriter writer = XmlWriter.Create(sb))
                {
                    dataModelSerializer.Serialize(writer, (EntityModelWorkspaceDataModel)dataModel);
                }

                // The namespace string written here is the key later used by
                // dataModelsByNamespaceQuery and by the update and delete lookups.
                row.SetField<string>("Namespace", (string)((EntityModelWorkspaceDataModel)dataModel).Namespace);
                row.SetField<string>("DataModel", sb.ToString());
                execution();
            }
        }

        /// <summary>
        /// Inserts a new row for a user model. The model's persistence managers run inside the same
        /// ReadCommitted scope, before SubmitChanges. The data context is disposed in the
        /// callback's finally block, whether the insert succeeds or fails.
        /// </summary>
        public void AddUserDataModel(EntityDataModel dataModel)
        {
            Guard.ArgumentNotNull(nameof(dataModel), dataModel);

            // Not in a using block: ownership passes to the callback, which disposes it.
            var dataContext = CreateDataContext();

            var table = GetDataModelsTable(dataContext);
            var row = table.CreateRow();

            SetDataModelRow(row, dataModel, () =>
            {
                // Scope.Complete is reached only after the insert and all Persist calls succeed.
                // Any exception makes the scope dispose uncompleted, which rolls back the
                // transaction.
                using (var scope = TransactionScopeHelper.CreateCommitted())
                {
                    row.SetField("LastUpdated", DateTime.UtcNow);
                    try
                    {
                        table.InsertOnSubmit(row);

                        foreach (var persistanceManager in ((IPersistenceManagerProvider)dataModel).GetPersistanceManagers())
                        {
                            persistanceManager.Persist();
                        }

                        dataContext.SubmitChanges();

                        scope.Complete();
                    }
                    catch (Exception ex)
                    {
                        // Discards pending changes so the failed insert is not still queued on the
                        // data context.
                        dataContext.ClearChanges();
                        throw ex;
                    }
                    finally
                    {
                        dataContext.Dispose();
                    }
                }
            });

        }

        /// <summary>
        /// Updates the existing row of a user model and then broadcasts TableSchemaChanged. Every
        /// instance, this one included, then detaches its cached copy and reloads it on next use.
        /// </summary>
        public void UpdateUserDataModel(EntityDataModel dataModel)
        {
            Guard.ArgumentNotNull(nameof(dataModel), dataModel);

            var ns = (string)((EntityModelWorkspaceDataModel)dataModel).Namespace;

            var dataContext = CreateDataContext();

            var table = GetDataModelsTable(dataContext);

            // The row lookup runs outside any transaction scope.
            var row = table.FirstOrDefault(r => r.Field<string>("Namespace") == ns);

            // Returns quietly when no row exists. In that case the data context is not disposed,
            // because the callback that disposes it never runs.
            if (row == null)
                return;

            SetDataModelRow(row, dataModel, () =>
            {
                using (var scope = TransactionScopeHelper.CreateCommitted())
                {
                    DateTime now = DateTime.UtcNow;

                    row.SetField("LastUpdated", now);

                    try
                    {
                        table.UpdateOnSubmit(row);

                        foreach (var persistanceManager in ((IPersistenceManagerProvider)dataModel).GetPersistanceManagers())
                        {
                            persistanceManager.Persist();
                        }

                        dataContext.SubmitChanges();

                        scope.Complete();

                        //NOTE: Added in order to all users files to reload new changes.
                        this.NotifyChanges(new EntityModelWorkspaceNotificationMessage((EntityNamespace)ns, EntityModelWorkspaceChangeAction.TableSchemaChanged, now));
                    }
                    catch (Exception ex)
                    {
                        dataContext.ClearChanges();
                        throw ex;
                    }
                    finally
                    {
                        dataContext.Dispose();
                    }
                }

            });
        }

        /// <summary>
        /// Deletes only when the scheme is exactly "user"; other models are ignored without error.
        /// </summary>
        public void DeleteUserDataModel(EntityDataModel dataModel)
        {
            Guard.ArgumentNotNull(nameof(dataModel), dataModel);

            EntityNamespace ns = ((EntityModelWorkspaceDataModel)dataModel).Namespace;

            if (this.userNamespacesProvider.FilterNamespace(ns))
            {
                this.DeleteDataModel(dataModel);
            }
        }

        /// <summary>
        /// Removes the model's row in a ReadCommitted scope, then broadcasts TableDeleted so that
        /// every instance detaches it. Nothing happens when no row has that namespace.
        /// </summary>
        private void DeleteDataModel(EntityDataModel dataModel)
        {
            Guard.ArgumentNotNull(nameof(dataModel), dataModel);

            var ns = (string)((EntityModelWorkspaceDataModel)dataModel).Namespace;

            using (var dataContext = CreateDataContext())
            {

                var table = GetDataModelsTable(dataContext);

                var row = table.FirstOrDefault(r => r.Field<string>("Namespace") == ns);

                if (row == null)
                    return;

                // The row lookup above runs before this scope is opened, outside it.
                using (var scope = TransactionScopeHelper.CreateCommitted())
                {

                    try
                    {
                        table.DeleteOnSubmit(row);

                        dataContext.SubmitChanges();

                        scope.Complete();

                        NotifyChanges(new EntityModelWorkspaceNotificationMessage((EntityNamespace)ns, EntityModelWorkspaceChangeAction.TableDeleted));
                    }
                    catch (Exception ex)
                    {
                        dataContext.ClearChanges();
                        throw ex;
                    }

                }
            }
        }

        /// <summary>
        /// Creates an empty model carrying only the namespace. It is not attached to the context
        /// and not stored.
        /// </summary>
        public EntityDataModel CreateUserDataModel(EntityNamespace ns)
        {
            return new EntityModelWorkspaceDataModel
            {
                EntityModelNamespace = (string)ns
            };
        }

        /// <summary>
        /// Throws if a model for ns already exists. For an external namespace the check looks only
        /// at the context and the database, so it does not build or store a model.
        /// </summary>
        public EntityDataModel CreateExternalDataModel(EntityNamespace ns, string tableName)
        {
            EntityDataModel dataModel = null;
            bool exists = false;
            try
            {
                // For external namespaces the same default-connection rewrite as GetDataModel
                // produces the lookup key. For example, "ext.<DefaultConnectionName>:T" is checked
                // as "ext:T".
                if (this.externalNamespacesProvider.FilterNamespace(ns))
                {
                    var schemeSplitted = ns.Scheme.Split('.');
                    var key = schemeSplitted.Length >= 2 && schemeSplitted[1] == DbConnectionDefinition.DefaultConnectionName ? new EntityNamespace(ExternalNamespacePrefix, ns.Container) : ns;
                    exists = context.Search(key) != null || this.GetDataModelFromDatabase(key) != null;
                }
                else
                {
                    // For a non-external namespace, GetDataModel may load and attach the model as
                    // a side effect.
                    dataModel = GetDataModel(ns);
                }
            }
            catch (InvalidOperationException) { }
            // An InvalidOperationException during the check, such as from a "wf" lookup, is
            // treated as "does not exist".
            if (dataModel != null || exists)
            {
                throw new InvalidOperationException(string.Format(RsEx.ExExternalDataModelExists, ns));
            }

            // For an external namespace, this builds the model from the table schema and inserts
            // its row. For other namespaces it returns null.
            return GetExternalDataModel(ns, tableName);
        }

        /// <summary>
        /// Inserts the external model row in a ReadCommitted scope. It runs no persistence managers
        /// and sends no notification. The data context is disposed in the callback's finally block.
        /// </summary>
        public void AddExternalDataModel(EntityDataModel dataModel)
        {
            Guard.ArgumentNotNull(nameof(dataModel), dataModel);

            var dataContext = CreateDataContext();

            var table = GetDataModelsTable(dataContext);
            var row = table.CreateRow();

            SetDataModelRow(row, dataModel, () =>
            {
                using (var scope = TransactionScopeHelper.CreateCommitted())
                {
                    row.SetField("LastUpdated", DateTime.UtcNow);
                    try
                    {
                        table.InsertOnSubmit(row);

                        dataContext.SubmitChanges();

                        scope.Complete();
                    }
                    catch (Exception ex)
                    {
                        dataContext.ClearChanges();
                        throw ex;
                    }
                    finally
                    {
                        dataContext.Dispose();
                    }
                }
            });
        }

        /// <summary>
        /// Same update flow as UpdateUserDataModel, without the persistence managers. It also
        /// returns early when no row exists and broadcasts TableSchemaChanged after commit.
        /// </summary>
        public void UpdateExternalDataModel(EntityDataModel dataModel)
        {
            Guard.ArgumentNotNull(nameof(dataModel), dataModel);

            var ns = (string)((EntityModelWorkspaceDataModel)dataModel).Namespace;

            var dataContext = CreateDataContext();

            var table = GetDataModelsTable(dataContext);

            var row = table.FirstOrDefault(r => r.Field<string>("Namespace") == ns);

            if (row == null)
                return;

            SetDataModelRow(row, dataModel, () =>
            {
                using (var scope = TransactionScopeHelper.CreateCommitted())
                {
                    DateTime now = DateTime.UtcNow;

                    row.SetField("LastUpdated", now);

                    try
                    {
                        table.UpdateOnSubmit(row);

                        dataContext.SubmitChanges();

                        scope.Complete();

                        //NOTE: Added in order to all users files to reload new changes.
                        this.NotifyChanges(new EntityModelWorkspaceNotificationMessage((EntityNamespace)ns, EntityModelWorkspaceChangeAction.TableSchemaChanged, now));
                    }
                    catch (Exception ex)
                    {
                        dataContext.ClearChanges();
                        throw ex;
                    }
                    finally
                    {
                        dataContext.Dispose();
                    }
                }
            });
        }

        /// <summary>
        /// Deletes only when the scheme starts with "ext"; other models are ignored.
        /// </summary>
        public void DeleteExternalDataModel(EntityDataModel dataModel)
        {
            Guard.ArgumentNotNull(nameof(dataModel), dataModel);

            EntityNamespace ns = ((EntityModelWorkspaceDataModel)dataModel).Namespace;

            if (this.externalNamespacesProvider.FilterNamespace(ns))
            {
                this.DeleteDataModel(dataModel);
            }
        }

        /// <summary>
        /// Upserts a batch of models in one ReadCommitted scope with one data context. Each row
        /// gets the same LastUpdated value. Persistence managers then run for user models only.
        /// Notifications go out after Complete: more than 5 saved models give one Reload message,
        /// and otherwise one TableSchemaChanged message is sent per model.
        /// </summary>
        public void ModifyDataModels(IEnumerable<EntityDataModel> dataModels)
        {
            var serializer = new DataModelSerializer();

            using (var scope = TransactionScopeHelper.CreateCommitted())
            {
                using (var dataContext = CreateDataContext())
                {
                    try
                    {
                        var table = GetDataModelsTable(dataContext);

                        var count = 0;
                        // One timestamp taken before the loop is shared by every row and every
                        // notification of this batch.
                        var minUpdateTime = DateTime.UtcNow;
                        foreach (var dataModel in dataModels)
                        {
                            var ns = (string)((EntityModelWorkspaceDataModel)dataModel).Namespace;
                            var row = table.FirstOrDefault(r => r.Field<string>("Namespace") == ns);

                            // A missing row is created, and UpsertOnSubmit then decides between
                            // insert and update.
                            if (row == null)
                                row = table.CreateRow();

                            SetDataModelRow(row, dataModel, () =>
                            {
                                row.SetField("LastUpdated", minUpdateTime);
                                DiagnosticUtility.Designtime.TraceInformation("Saving DataModel {0} in database.", ns);
                                table.UpsertOnSubmit(row);
                                dataContext.SubmitChanges();
                                count++;
                                DiagnosticUtility.Designtime.TraceInformation("DataModel {0} was saved in database.", ns);
                            });
                        }

                        // Only models whose scheme is exactly "user" have their persistence
                        // managers run. Each one is attached to its own dummy context while
                        // Persist runs.
                        var workflowDataModels = dataModels.OfType<EntityModelWorkspaceDataModel>().Where(dm => this.userNamespacesProvider.FilterNamespace(dm.Namespace));
                        foreach (var dm in workflowDataModels)
                        {
                            using (var dummyCtx = new DummyWorkflowContext(context))
                            {
                                dm.SetAsOwner();
                                dm.AttachContext(dummyCtx);
                                foreach (var persistanceManager in ((IPersistenceManagerProvider)dm).GetPersistanceManagers())
                                {
                                    persistanceManager.Persist();
                                }
                            }
                        }
                        scope.Complete();

                        // count grows once per saved model, so 6 models produce one Reload
                        // message. Reload makes each instance detach all non-"sys" models, rather
                        // than receiving 6 separate messages.
                        if (count > 5)
                        {
                            this.NotifyChanges(new EntityModelWorkspaceNotificationMessage(EntityNamespace.Self, EntityModelWorkspaceChangeAction.Reload, minUpdateTime));
                        }
                        else
                        {
                            foreach (var dataModel in dataModels)
                            {
                                this.NotifyChanges(new EntityModelWorkspaceNotificationMessage((EntityNamespace)dataModel.EntityModelNamespace, EntityModelWorkspaceChangeAction.TableSchemaChanged, minUpdateTime));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        dataContext.ClearChanges();
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the container as the table name; GetDataModel calls this when an external namespace
        /// has no stored row.
        /// </summary>
        private EntityModelWorkspaceDataModel GetExternalDataModel(EntityNamespace ns)
        {
            return GetExternalDataModel(ns, ns.Container);
        }

        /// <summary>
        /// Builds an external model for one database table. It sets a LinqDataSourceDefinition on
        /// the resolved connection and reads the table's column schema into one entity type with
        /// one query. The resulting model fragment is stored as XML, and the model is persisted
        /// with AddExternalDataModel. It returns null when the scheme does not start with "ext".
        /// </summary>
        private EntityModelWorkspaceDataModel GetExternalDataModel(EntityNamespace ns, string tableName)
        {
            EntityModelWorkspaceDataModel dataModel = null;

            var isExternal = this.externalNamespacesProvider.FilterNamespace(ns);

            if (isExternal)
            {
                var schemeSplitted = ns.Scheme.Split('.');
                // A scheme of plain "ext", or a second segment equal to DefaultConnectionName,
                // gives a null ConnectionName on the data source. Any other segment, such as
                // "Sales" in "ext.Sales", is used as the connection name.
                bool useDefaultConnection = schemeSplitted.Length < 2 || schemeSplitted[1] == DbConnectionDefinition.DefaultConnectionName;
                var connectionName = useDefaultConnection ? null : schemeSplitted[1];

                // Normalizes the key exactly as GetDataModel does, so the stored row matches later
                // lookups.
                if (useDefaultConnection && schemeSplitted.Length >= 2)
                {
                    ns = new EntityNamespace(ExternalNamespacePrefix, ns.Container);
                }

                dataModel = new EntityModelWorkspaceDataModel
                {
                    EntityModelNamespace = (string)ns
                };

                dataModel.SetAsOwner();

                // The data source, the query, the entity's data source and the model's namespace
                // all use the container name. The table name only names the query and the "Item"
                // entity type. For example, table "Orders" gives the entity type "OrdersItem".
                var tableDataSource = new LinqDataSourceDefinition
                {
                    Name = ns.Container,
                    TableName = tableName,
                    ConnectionName = connectionName,
                    TableType = LinqDataSourceDefinitionType.ExternalTable
                };

                dataModel.DataSources.Add(tableDataSource);

                var modelBuilder = EntityModelBuilder.Create();

                EntityContainerBuilder defaultContainerBuilder = modelBuilder.DefineContainer();
                EntityQueryBuilder queryBuilder = defaultContainerBuilder.DefineQuery(ns.Container);
                queryBuilder.Name = tableName;
                queryBuilder.ElementType = tableName + "Item";
                queryBuilder.DataSource = ns.Container;

                defaultContainerBuilder.DefineDataSource(ns.Container);

                var entityTypeBuilder = defaultContainerBuilder.DefineEntity(tableName + "Item");
                entityTypeBuilder.DataSource = ns.Container;


                // The data source needs the model attached to a context to resolve
                // ConnectionDefinition and TableSchema. A dummy context is used so that the shared
                // cache is not changed.
                using (var dummyCtx = new DummyWorkflowContext(context))
                {
                    dataModel.AttachContext(dummyCtx);
                    try
                    {
                        
                        // A null definition means the named connection could not be resolved.
                        var connectionDefinition = tableDataSource.ConnectionDefinition;
                        if (connectionDefinition == null)
                        {
                                throw ThrowUtilEx.ConnectionDoesNotExists(connectionName);
                        }

                        var tableSchema = tableDataSource.TableSchema;
                        // An empty column list is reported as a missing table. The message names
                        // the connection: DefaultConnectionName when the default connection was
                        // used, otherwise the resolved definition's name.
                        if (tableSchema.Columns.Count == 0)
                        {
                            if (tableDataSource.UseDefaultConnection)
                            {
                                connectionName = DbConnectionDefinition.DefaultConnectionName;
                            }
                            else
                            {
                                connectionName = connectionDefinition.Name;
                            }
                            throw new InvalidOperationException(string.Format(RsEx.ExTableDoesNotExistsInDatabase, tableDataSource.TableName, connectionName));
                        }

                        // Each column becomes a property with the same name. Its identity, key,
                        // nullability, kind and maximum length come from the schema.
                        foreach (var column in tableSchema.Columns)
                        {
                            var entityPropertyBuilder = entityTypeBuilder.DefineProperty(column.ColumnName);
                            entityPropertyBuilder.DataSourceName = column.ColumnName;
                            entityPropertyBuilder.IsIdentity = column.IsAutoIncrement;
                            entityPropertyBuilder.IsPrimaryKey = column.IsKey;
                            entityPropertyBuilder.Nullable = column.AllowDbNull;
                            entityPropertyBuilder.TypeKind = EntityTypeKindConverter.GetTypeKind(column.DbType);
                            entityPropertyBuilder.MaxLength = column.Size;
                        }
                        // The builder output is written as indented UTF-8 XML into memory, then
                        // read back as a string to become the model fragment.
                        var factory = XmlEntityModelFactory.FromBuilder(modelBuilder);
                        using (var ms = new MemoryStream())
                        {
                            var settings = new XmlWriterSettings();
                            // Keeps the MemoryStream open after the writer is disposed, so it can
                            // be rewound and read.
                            settings.CloseOutput = false;
                            settings.Encoding = Encoding.UTF8;
                            settings.Indent = true;
                            using (XmlWriter writer = XmlWriter.Create(ms, settings))
                            {
                                factory.WriteTo(writer);
                            }
                            ms.Seek(0, SeekOrigin.Begin);
                            using (var sr = new StreamReader(ms))
                            {
                                dataModel.EntityModelFragment = sr.ReadToEnd();
                            }
                        }
                    }
                    finally
                    {
                        // Detached in finally, so the model is not left attached to the dummy
                        // context when schema reading throws.
                        dataModel.DetachContext();
                    }

                    // Persisted only when no exception occurred above. The call runs while the
                    // dummy context is still open, and it attaches the model to another dummy
                    // context itself.
                    this.AddExternalDataModel(dataModel);
                }
            }

            return dataModel;
        }

        /// <summary>
        /// Resolves a "wf" namespace whose unescaped container path is "space/workflow/activity".
        /// For example, "Space1/{active}/Approve" picks the space's active workflow, and "{active}"
        /// is matched case-insensitively. It returns the DataModel of the named activity, which
        /// must implement IEntityBoundActivity. Each missing part raises InvalidOperationException.
        /// </summary>
        public EntityDataModel GetWorkflowDataModel(EntityNamespace ns)
        {
            string[] workflowElementNames = EntityNamespace.UnescapeContainerPath(ns.Container).Split('/');

            if (!ns.IsAbsolute)
            {
                throw new InvalidOperationException(string.Format("Entity namespace '{0}' is not absolute.", workflowElementNames[0]));
            }

            // Fewer than three path segments is a FormatException; segments beyond the third are
            // ignored.
            if (workflowElementNames.Length < 3)
            {
                throw new FormatException(string.Format("The format of entity namespace '{0}' is not valid.", ns));
            }

            WorkflowSpace workflowSpace = this.Engine.GetService<IWorkflowDefinitionService>().WorkflowSpaces.FirstOrDefault(ws => ws.Name == workflowElementNames[0]);
            Workflow workflow = null;

            if (workflowSpace == null)
            {
                throw new InvalidOperationException(string.Format("No workflow space named '{0}' was found.", workflowElementNames[0]));
            }

            if (workflowElementNames[1].Equals("{active}", StringComparison.OrdinalIgnoreCase))
            {
                workflow = workflowSpace.ActiveWorkflow;
            }
            else
            {
                workflow = workflowSpace.Workflows.FirstOrDefault(wf => wf.Name == workflowElementNames[1]);
            }

            if (workflow == null)
            {
                throw new InvalidOperationException(string.Format("No workflow named '{0}' was found in workflow space '{1}'.", workflowElementNames[1], workflowElementNames[0]));
            }

            var entityBoundActivity = workflow.GetActivityByName(workflowElementNames[2]) as IEntityBoundActivity;

            if (entityBoundActivity == null)
            {
                throw new InvalidOperationException(string.Format("No activity named '{0}' was found in workflow '{1}' in workflow space '{2}'.", workflowElementNames[2], workflowElementNames[1], workflowElementNames[0]));
            }

            return entityBoundActivity.DataModel;
        }

        /// <summary>
        /// Lazily yields one model per ".sqdml" resource. Each one gets its EntityModelFragment
        /// from the resource with the same name and a ".sqeml" extension, and is set as owner
        /// before it is yielded.
        /// </summary>
        private IEnumerable<EntityModelWorkspaceDataModel> GetDataModelsFromAssembly(Assembly assembly)
        {
            EntityModelWorkspaceDataModel dataModel = null;
            foreach (string resourceName in GetDataModelResourceNames(assembly))
            {
                // Path.ChangeExtension replaces only the last extension. For example,
                // "X.Models.Orders.sqdml" becomes "X.Models.Orders.sqeml".
                string fragmentName = Path.ChangeExtension(resourceName, "sqeml");
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.CloseInput = true;
                // DTDs are refused and no external resolver is used while reading the resource
                // XML.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;

                var dataModelStream = assembly.GetManifestResourceStream(resourceName);

                using (XmlReader reader = XmlReader.Create(dataModelStream, settings))
                {
                    dataModel = (EntityModelWorkspaceDataModel)new XmlWorkflowElementSerializer().Deserialize(reader);
                }

                using (var stream = assembly.GetManifestResourceStream(fragmentName))
                {
                    using (var sr = new StreamReader(stream))
                    {
                        dataModel.EntityModelFragment = sr.ReadToEnd();
                    }
                }

                dataModel.SetAsOwner();

                yield return dataModel;
            }
        }

        /// <summary>
        /// Reads every model first, then attaches them all in one batch under the context lock.
        /// </summary>
        private void RegisterDataModelFromAssembly(Assembly assembly)
        {
            try
            {
                // ToList runs the lazy resource reading outside the lock, so a resource that fails
                // to read throws before anything is attached.
                var dataModels  = this.GetDataModelsFromAssembly(assembly).ToList();
                lock (context)
                {
                    WorkflowContextHelper.AttachContext(this.context, dataModels);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Selects manifest resources whose names end in ".sqdml", ignoring case.
        /// </summary>
        private IEnumerable<string> GetDataModelResourceNames(Assembly assembly)
        {
            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                if (resourceName.EndsWith(".sqdml", StringComparison.InvariantCultureIgnoreCase))
                {
                    yield return resourceName;
                }
            }
        }

        /// <summary>
        /// Rebuilds a model from the row's "DataModel" XML column, the same column that
        /// SetDataModelRow writes.
        /// </summary>
        private static EntityModelWorkspaceDataModel ToDataModel(IDataRow row)
        {
            var serializer = new DataModelSerializer();
            return serializer.Deserialize(GetDataModel(row));
        }

        private static string GetDataModel(IDataRow row)
        {
            return row.Field<string>("DataModel");
        }

        private static DateTime GetLastUpdated(IDataRow row)
        {
            return row.Field<DateTime>("LastUpdated");
        }

        /// <summary>
        /// Wraps XmlWorkflowElementSerializer for EntityModelWorkspaceDataModel. Null arguments are
        /// rejected and XML parse errors are logged.
        /// </summary>
        internal sealed class DataModelSerializer
        {
            private XmlWorkflowElementSerializer serializer;

            internal DataModelSerializer()
            {
                this.serializer = new XmlWorkflowElementSerializer();
            }

            public void Serialize(XmlWriter writer, EntityModelWorkspaceDataModel dataModel)
            {
                Guard.ArgumentNotNull(nameof(writer), writer);
                Guard.ArgumentNotNull(nameof(dataModel), dataModel);

                serializer.Serialize(writer, dataModel);
            }

            /// <summary>
            /// Parses the string with DTDs prohibited and with comments and whitespace ignored. An
            /// XmlException is written to the event log and then rethrown.
            /// </summary>
            public EntityModelWorkspaceDataModel Deserialize(string xml)
            {
                Guard.ArgumentNotNull(nameof(xml), xml);

                EntityModelWorkspaceDataModel dataModel = null;

                using (StringReader sr = new StringReader(xml))
                {
                    var settings = new XmlReaderSettings();
                    settings.IgnoreComments = true;
                    settings.IgnoreWhitespace = true;
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;

                    using (XmlReader reader = XmlReader.Create(sr, settings))
                    {
                        try
                        {
                            dataModel = (EntityModelWorkspaceDataModel)serializer.Deserialize(reader);
                        }
                        catch (XmlException ex)
                        {
                            DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                            throw;
                        }
                    }
                }

                return dataModel;
            }
        }

        #endregion

        #region IEntityMemoryCacheManager Members
        /// <summary>
        /// Creates the cache on first access. LazyInitializer publishes a single instance to the
        /// field even when threads race, and Dispose releases it.
        /// </summary>
        IEntityMemoryCache IEntityMemoryCacheManager.DefaultCache
        {
            get
            {
                return LazyInitializer.EnsureInitialized(ref this.defaultCache, () => new EntityMemoryCache(typeof(EntityMemoryCache).FullName));
            }
        }

        /// <summary>
        /// Broadcasts a DataChanged message for the entity's namespace and local name. Each
        /// receiving instance, this one included, then signals the cache monitor of that query's
        /// data source. Nothing is sent when no notification service is registered.
        /// </summary>
        void IEntityMemoryCacheManager.NotifyChanged(EntityName entityName)
        {
            var ns = entityName.Namespace;
            var notificationService = Engine.GetService<INotificationService>();
            if (notificationService != null)
            {
                var message = new EntityModelWorkspaceNotificationMessage(ns, entityName.LocalName, EntityModelWorkspaceChangeAction.DataChanged);
                notificationService.Notify(message);
            }
        }
        #endregion

    }
}
