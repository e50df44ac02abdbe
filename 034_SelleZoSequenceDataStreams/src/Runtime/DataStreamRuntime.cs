/*
 * Hosts data stream definitions for the workflow engine. On start it builds a
 * DataStreamConfiguration with its services and loads every stored data stream package into an
 * in-memory cache keyed by id. Change notifications from the engine's notification service then
 * add, remove or reload cached streams. Every loaded stream is attached to one shared definition
 * context, whose service provider routes IDataStreamDefinitionLoadService back to this runtime.
 * This lets a stream load its visuals, dashboards, filters, data sources, data views and policies
 * from package parts on demand. OnStarted must run before any lookup, because the cache and
 * configuration are created there.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Configuration;
    using SelleZo.Sequence.DataStreams.Configuration;
    using SelleZo.Sequence.DataStreams.Data;
    using SelleZo.Sequence.DataStreams.Global.Dependency;
    using SelleZo.Sequence.DataStreams.Packaging;
    using SelleZo.Sequence.DataStreams.Security;
    using SelleZo.Sequence.DataStreams.Security.AccessControl;
    using SelleZo.Sequence.DataStreams.Serialization;
    using SelleZo.Sequence.DataStreams.Utility;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Runtime.Tracking;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Security.AccessControl;
    using SelleZo.Sequence.ServiceStack;
    using SelleZo.Sequence.Specialized;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    public sealed class DataStreamRuntime : WorkflowEngineService, IDataStreamDefinitionService, IDataStreamRuntime, IRuntimeExpressionFactory, IDataStreamDefinitionLoadService
    {
        /// <summary>
        /// This class exists to provide a modified service provider to the context object only.
        /// This way the context implementation can access the <see cref="IDataStreamDefinitionLoadService"/> implementation in <see cref="DataStreamRuntime"/>.
        /// It should remain private for security purposes.
        /// </summary>
        private class DataStreamDefinitionContextServiceProvider : SelleZo.Sequence.Runtime.IServiceProviderEx
        {
            private DataStreamRuntime runtimeService;

            public DataStreamDefinitionContextServiceProvider(DataStreamRuntime runtimeService)
            {
                this.runtimeService = runtimeService;
            }

            public object GetService(Type serviceType)
            {
                // Only this one service type is answered by the runtime itself; every other
                // request goes to the engine.
                if (serviceType == typeof(IDataStreamDefinitionLoadService))
                {
                    return this.runtimeService;
                }
                return this.runtimeService.Engine.GetService(serviceType);
            }

            public T GetService<T>() => (T)this.GetService(typeof(T));
        }

        /// <summary>
        /// Set at the end of OnStarted and cleared by OnStopped, so starting twice without a stop
        /// throws.
        /// </summary>
        private bool started = false;
        /// <summary>
        /// One instance shared by all cached streams; replaced each time InitializeCache runs.
        /// </summary>
        private DataStreamDefinitionContext context = null;
        /// <summary>
        /// Null until OnStarted. Each start replaces it with a new, empty dictionary.
        /// </summary>
        private IDictionary<Guid, DataStream> dataStreamCache;
        private DataStreamConfiguration configuration;

        /// <summary>
        /// gets the <see cref="DataStreamConfiguration">configuration</see> of the runtime
        /// </summary>
        public DataStreamConfiguration Configuration => this.configuration;

        /// <summary>
        /// gets the <see cref="DataStream">datastream</see> with the given id
        /// </summary>
        /// <param name="dataStreamId"></param>
        /// <returns></returns>
        public DataStream GetDataStream(Guid dataStreamId)
        {
            // Turns a missing id into ItemDoesNotExistException; an empty Guid is rejected by
            // TryGetDataStream with ArgumentException.
            DataStream dataStream = null;
            if (TryGetDataStream(dataStreamId, out dataStream) == false)
            {
                throw new ItemDoesNotExistException("DataStream does not exist");
            }
            return dataStream;
        }

        public bool TryGetDataStream(Guid dataStreamId, out DataStream dataStream)
        {
            // An empty id throws rather than returning false.
            if (Guid.Empty == dataStreamId)
            {
                throw new ArgumentException("dataStreamid is empty");
            }
            // The cache only exists after OnStarted, so lookups work only on a started runtime.
            return this.dataStreamCache.TryGetValue(dataStreamId, out dataStream);
        }

        protected internal override void OnStarted()
        {
            base.OnStarted();
            // The check runs after base.OnStarted, and the flag is set only once initialization
            // has succeeded.
            if (started)
            {
                throw ThrowUtil.DataStreamRuntimeAlreadyCreated();
            }

            var notificationService = Engine.GetService<INotificationService>();
            if (notificationService != null)
            {
                // Subscribes before the cache is built. OnStopped removes the same handler.
                notificationService.Receive += this.OnNotificationReceive;
            }
            InitDataStreamComponents();

            var accessControlService = Engine.GetService<IAccessControlService>();
            if (accessControlService != null)
            {
                // Registers the data stream module with access control only when that service
                // exists.
                accessControlService.RegisterDataStreamModule();
            }
            started = true;

        }

        protected internal override void OnStopped()
        {
            base.OnStopped();
            // Stopping only unsubscribes and clears the flag. The cache and configuration stay in
            // place until the next start rebuilds them.
            var notificationService = Engine.GetService<INotificationService>();
            if (notificationService != null)
            {
                notificationService.Receive -= this.OnNotificationReceive;
            }
            started = false;
        }

        private void OnNotificationReceive(object sender, NotificationEventArgs e)
        {
            // Other message types are ignored. A failure during synchronization is traced as
            // critical and swallowed, so it never reaches whoever raised the notification.
            if (e.Message is DataStreamChangeNotificationMessage)
            {
                var notificationMess = (DataStreamChangeNotificationMessage)e.Message;
                try
                {
                    this.SynchronizeChanges(notificationMess);
                }
                catch (Exception ex)
                {
                    if (Diagnostics.DiagnosticUtility.Host.ShouldTraceCritical)
                    {
                        Diagnostics.DiagnosticUtility.Host.TraceCriticalData(ex);
                    }
                }
            }
        }

        private void InitDataStreamComponents()
        {
            // A new configuration on each start, so services registered on an earlier one are not
            // carried over.
            this.configuration = new DataStreamConfiguration();

            // The package provider type is read from configuration; see
            // CreateDataStreamPackageProvider.
            IDataStreamPackageProvider packageProvider = CreateDataStreamPackageProvider();
            this.configuration.Services.AddService(packageProvider);
            this.configuration.Services.AddService<IDataStreamThemeProvider>(new FileSystemDataStreamThemeProvider());
            // The runtime registers itself as the expression factory; see CreateRuntimeExpression.
            this.configuration.Services.AddService<IRuntimeExpressionFactory>(this);
            this.configuration.Services.AddService<IServiceProvider>(Engine);

            this.configuration.Services.AddService<IDataStreamDescriptionProvider>(new DataStreamDescriptionProvider(this, this.configuration));
            // DataStreamRequestHandler resolves IRequestHandlerFactories<IRequestHandlerFactory>
            // from these services to find the handler for each request type.
            this.configuration.Services.AddService<IRequestHandlerFactories<IRequestHandlerFactory>>(RequestHandlerFactories<IRequestHandlerFactory>.Instance);
            this.configuration.Services.AddService<IRequestHandlerFactories<IFilterRequestHandlerFactory>>(RequestHandlerFactories<IFilterRequestHandlerFactory>.Instance);
            this.configuration.Services.AddService<IDashboardBindingFactory>(DashboardBindingFactory.Instance);
            this.configuration.Services.AddService<IVisualBindingFactory>(VisualBindingFactory.Instance);
            this.configuration.Services.AddService<IDashboardFilterBindingFactory>(DashboardFilterBindingFactory.Instance);
            this.configuration.Services.AddService<ITranslatorBindingFactory>(TranslatorBindingFactory.Instance);
            this.configuration.Services.AddService<IVisualFormatterBindingFactory>(VisualFormatterBindingFactory.Instance);
            this.configuration.Services.AddService<IDashboardFilterComponentFactory>(DashboardFilterComponentFactory.Instance);

            // Runs last, after every service has been registered on the configuration.
            this.InitializeCache();
        }

        private void InitializeCache()
        {
            this.dataStreamCache = new Dictionary<Guid, DataStream>();
            // The context gets the nested provider rather than the engine itself, so load-service
            // lookups resolve to this runtime.
            this.context = new DataStreamDefinitionContext(new DataStreamDefinitionContextServiceProvider(this), new SystemDataManager(this.Engine));
            // Every stored package is deserialized eagerly. An exception from any one package
            // stops InitializeCache and therefore OnStarted.
            foreach (var package in this.Engine.GetDataProvider<IDataStreamPackageDataProvider>().GetDataStreamsPackages())
            {
                DeserializeAndRegisterPackage(package);
            }
        }

        private void DeserializeAndRegisterPackage(DataStreamPackage package)
        {
            var serializer = new DataStreamXmlWorkflowElementSerializer();
            DataStream loadedDatastream;
            // The package's DataStream part holds XML text, which is read through an XmlReader
            // over the string.
            using (var sr = new StringReader(package.DataStream.Data))
            using (var xmlReader = XmlReader.Create(sr))
            {
                loadedDatastream = (DataStream)serializer.Deserialize(xmlReader);
            }
            // A stored data stream is the owner of its elements, as a newly added one is (the design service
            // edits only owners: the designer's session asks for an edit context on it).
            loadedDatastream.SetAsOwner();
            loadedDatastream.AttachContext(this.context);
            // Dictionary.Add throws on a duplicate key, so registering a stream whose id is
            // already cached fails.
            this.dataStreamCache.Add(loadedDatastream.Id, loadedDatastream);
        }

        private void SynchronizeChanges(DataStreamChangeNotificationMessage message)
        {
            var wfElement = message.DataStreamElement;
            WorkflowElementChangeAction action = message.ChangeAction;
            // The type comes from the element when the message carries one, otherwise from its
            // type name. If Type.GetType cannot resolve the name it returns null,
            // IsAssignableFrom(null) is false, and Add and Delete messages then change nothing.
            var wfElementType = message?.DataStreamElement?.GetType() ?? Type.GetType(message.DataStreamElementType);

            if (action == WorkflowElementChangeAction.Add)
            {
                // A message carrying a full DataStream is attached and cached as received, without
                // reading its package.
                if (wfElement is DataStream)
                {
                    var datastream = (DataStream)wfElement;
                    datastream.AttachContext(this.context);
                    this.dataStreamCache.Add(datastream.Id, datastream);
                    return;
                }
                else if (typeof(DataStream).IsAssignableFrom(wfElementType))
                {
                    var package = this.Engine.GetDataProvider<IDataStreamPackageDataProvider>().GetDataStreamPackage(message.DataStreamElementId);
                    this.DeserializeAndRegisterPackage(package);
                    return;
                }
            }
            else if (action == WorkflowElementChangeAction.Delete)
            {
                // GetDataStream throws for an id that is not cached; OnNotificationReceive traces
                // and swallows that exception. The stream is detached from the shared context
                // before it is removed.
                if (typeof(DataStream).IsAssignableFrom(wfElementType))
                {
                    var datastream = this.GetDataStream(message.DataStreamElementId);
                    datastream.DetachContext();
                    this.dataStreamCache.Remove(datastream.Id);
                    return;
                }
            }
            else if (action == WorkflowElementChangeAction.Modify)
            {
                //reload datastream metadata
                DataStream datastream = null;
                // GetDataStream throws for an unknown id, so the null branch is reached only with
                // a cached stream. The old instance is detached and removed before the fresh
                // package is deserialized, which keeps Add in DeserializeAndRegisterPackage from
                // hitting a duplicate key.
                datastream = this.GetDataStream(message.DataStreamElementId);
                if (datastream != null)
                {
                    datastream.DetachContext();
                    this.dataStreamCache.Remove(datastream.Id);
                    var package = this.Engine.GetDataProvider<IDataStreamPackageDataProvider>().GetDataStreamPackage(datastream.Id);
                    this.DeserializeAndRegisterPackage(package);
                    return;
                }
            }
        }

        private static IDataStreamPackageProvider CreateDataStreamPackageProvider()
        {
            // The type name comes from the package provider setting in the configuration section.
            // If Type.GetType cannot resolve it, it returns null and Activator.CreateInstance
            // throws ArgumentNullException. The type needs a public parameterless constructor.
            var providerType = Type.GetType(DataStreamConfigurationSection.Current.PackageProvider.Type);
            return (IDataStreamPackageProvider)Activator.CreateInstance(providerType);
        }

        #region IDataStreamRuntime

        DataStreamConfiguration IDataStreamRuntime.Configuration => this.Configuration;

        #endregion

        #region IRuntimeExpressionFactory
        RuntimeExpression IRuntimeExpressionFactory.CreateRuntimeExpression()
        {
            // Each expression gets a new list whose only workflow service is the engine.
            List<object> workflowServices = new List<object> { this.Engine };
            return RuntimeExpression.Create(workflowServices);
        }

        #endregion

        #region IDataStreamDefinitionService Members

        /// <summary>
        /// Dictionary.Values is a live view, so callers see later notification-driven changes and
        /// must not enumerate it while the cache is being modified.
        /// </summary>
        IEnumerable<DataStream> IDataStreamDefinitionService.DataStreams => this.dataStreamCache.Values;
        #endregion

        #region IDataStreamDefinitionLoadService Members

        DataStream IDataStreamDefinitionLoadService.GetDataStream(Guid dataStreamId)
        {
            return this.GetDataStream(dataStreamId);
        }

        void IDataStreamDefinitionLoadService.LoadVisuals(DataStream dataStream, ICollection<Visual> items)
        {

            // Locks on the stream, so loads of its parts are serialized; all six loaders share
            // that lock. Items are appended in the order the provider returns them, and the
            // collection is not cleared first.
            lock (dataStream)
            {
                var visualPackageParts = this.Engine.GetDataProvider<IDataStreamPackageDataProvider>().GetDataStreamPackageParts(dataStream.Id, DataStreamPackagePartKind.Visual);
                var serializer = new DataStreamXmlWorkflowElementSerializer();
                foreach (var visualPackagePart in visualPackageParts)
                {
                    using (var sr = new StringReader(visualPackagePart.Data))
                    using (var xmlReader = XmlReader.Create(sr))
                    {
                        Visual visual = (Visual)serializer.Deserialize(xmlReader);
                        items.Add(visual);
                    }
                }
            }
        }

        void IDataStreamDefinitionLoadService.LoadDashboards(DataStream dataStream, ICollection<Dashboard> items)
        {
            lock (dataStream)
            {
                // Same as LoadVisuals, reading Dashboard parts.
                var dashboardPackageParts = this.Engine.GetDataProvider<IDataStreamPackageDataProvider>().GetDataStreamPackageParts(dataStream.Id, DataStreamPackagePartKind.Dashboard);
                var serializer = new DataStreamXmlWorkflowElementSerializer();
                foreach (var dashboardPackagePart in dashboardPackageParts)
                {
                    using (var sr = new StringReader(dashboardPackagePart.Data))
                    using (var xmlReader = XmlReader.Create(sr))
                    {
                        Dashboard dashboard = (Dashboard)serializer.Deserialize(xmlReader);
                        items.Add(dashboard);
                    }
                }
            }
        }

        void IDataStreamDefinitionLoadService.LoadDashboardFilters(DataStream dataStream, ICollection<DashboardFilter> items)
        {
            lock (dataStream)
            {
                // Same pattern, reading DashboardFilter parts.
                var dashboardFilterPackageParts = this.Engine.GetDataProvider<IDataStreamPackageDataProvider>().GetDataStreamPackageParts(dataStream.Id, DataStreamPackagePartKind.DashboardFilter);
                var serializer = new DataStreamXmlWorkflowElementSerializer();
                foreach (var dashboardFilterPackagePart in dashboardFilterPackageParts)
                {
                    using (var sr = new StringReader(dashboardFilterPackagePart.Data))
                    using (var xmlReader = XmlReader.Create(sr))
                    {
                        DashboardFilter dashboardFilter = (DashboardFilter)serializer.Deserialize(xmlReader);
                        items.Add(dashboardFilter);
                    }
                }
            }

        }

        void IDataStreamDefinitionLoadService.LoadDataSources(DataStream dataStream, ICollection<DataSource> items)
        {
            lock (dataStream)
            {
                // Data sources are stored as DataModel parts. Each part is cast to DataSource, so
                // a part of another element type throws InvalidCastException.
                var sourcePackageParts = this.Engine.GetDataProvider<IDataStreamPackageDataProvider>().GetDataStreamPackageParts(dataStream.Id, DataStreamPackagePartKind.DataModel);
                var serializer = new DataStreamXmlWorkflowElementSerializer();
                foreach (var sourcePackagePart in sourcePackageParts)
                {
                    using (var sr = new StringReader(sourcePackagePart.Data))
                    using (var xmlReader = XmlReader.Create(sr))
                    {
                        DataSource dataSource = (DataSource)serializer.Deserialize(xmlReader);
                        items.Add(dataSource);
                    }
                }
            }
        }

        void IDataStreamDefinitionLoadService.LoadDataViews(DataStream dataStream, ICollection<DataView> items)
        {
            lock (dataStream)
            {
                // Same pattern, reading DataView parts.
                var dataViewPackageParts = this.Engine.GetDataProvider<IDataStreamPackageDataProvider>().GetDataStreamPackageParts(dataStream.Id, DataStreamPackagePartKind.DataView);
                var serializer = new DataStreamXmlWorkflowElementSerializer();
                foreach (var dataViewPackagePart in dataViewPackageParts)
                {
                    using (var sr = new StringReader(dataViewPackagePart.Data))
                    using (var xmlReader = XmlReader.Create(sr))
                    {
                        DataView dataView = (DataView)serializer.Deserialize(xmlReader);
                        items.Add(dataView);
                    }
                }
            }
        }

        void IDataStreamDefinitionLoadService.LoadAuthorizationPolicies(DataStream dataStream, ICollection<AuthorizationPolicy> items)
        {
            lock (dataStream)
            {
                // Policy parts are deserialized into AuthorizationPolicy objects and appended
                // under the same lock.
                var policyPackageParts = this.Engine.GetDataProvider<IDataStreamPackageDataProvider>().GetDataStreamPackageParts(dataStream.Id, DataStreamPackagePartKind.Policy);
                var serializer = new DataStreamXmlWorkflowElementSerializer();
                foreach (var policyPackagePart in policyPackageParts)
                {
                    using (var sr = new StringReader(policyPackagePart.Data))
                    using (var xmlReader = XmlReader.Create(sr))
                    {
                        AuthorizationPolicy authorizationPolicy = (AuthorizationPolicy)serializer.Deserialize(xmlReader);
                        items.Add(authorizationPolicy);
                    }
                }
            }

        }

        #endregion
    }
}
