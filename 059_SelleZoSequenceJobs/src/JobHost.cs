/*
 * Top-level host object. It takes its identity from the configuration section and loads its
 * metadata lazily from the IJobHostDataProvider supplied by the service provider. It owns the job
 * manager, the handler factories and a list of components. Open, under a lock, rejects a disposed
 * host, loads metadata, builds the components, loads the manager, opens the components and then
 * opens the manager. Close reverses this, closing the manager first and then the components in
 * reverse order. Both Open and Close do nothing when the host is already in the target state.
 * Dispose does its work once and releases handler factories, the manager and the components,
 * newest first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SelleZo.Sequence.Jobs.Configuration;
using SelleZo.Sequence.Jobs.Diagnostics;
using SelleZo.Sequence.Jobs.Utility;
using SelleZo.Sequence.Jobs.Data;

namespace SelleZo.Sequence.Jobs
{
    public sealed class JobHost : IServiceProvider, IDisposable
    {
        private readonly IServiceProvider serviceProvider;
        private readonly IList<IJobHostComponent> components;
        private JobHostData metadata;
        private bool opened;
        private int disposed;
        private object lockObject;
        private readonly Guid id;
        private readonly JobManager manager;
        private readonly JobHandlerFactories handlerFactories;
        private JobHostContext context;

        public JobHost(IServiceProvider serviceProvider)
        {
            Guard.ArgumentNotNull("serviceProvider", serviceProvider);
            this.serviceProvider = serviceProvider;
            // The host id comes from configuration and is the key used to fetch this host's
            // metadata from the provider.
            this.id = JobsConfigurationSection.Current.HostId;
            this.components = new List<IJobHostComponent>();
            this.handlerFactories = new JobHandlerFactories();
            this.context = new JobHostContext(this);
            this.manager = new JobManager(context);
            this.lockObject = new object();
        }

        public Guid Id
        {
            get { return id; }
        }
        public string Name
        {
            get 
            {
                // The first metadata access makes a blocking call to the provider, so any of these
                // getters can throw if the provider is missing or fails.
                EnsureMetadata();
                return metadata.Name;
            }
        }
        public string HostGroupName
        {
            get
            {
                EnsureMetadata();
                return metadata.HostGroupName;
            }
        }
        public string DisplayName
        {
            get
            {
                EnsureMetadata();
                return metadata.DisplayName;
            }
        }
        public string ManagementServiceUri 
        {
            get
            {
                EnsureMetadata();
                return metadata.ManagementServiceUri;
            }
        }
        public JobManager Manager
        {
            get { return manager; }
        }
        public JobHandlerFactories HandlerFactories
        {
            get { return handlerFactories; }
        }
        internal JobHostContext Context
        {
            get { return context; }
        }
        internal string SecretKey
        {
            get
            {
                EnsureMetadata();
                return metadata.SecretKey;
            }
        }

        public void Open()
        {
            lock (lockObject)
            {
                if (!opened)
                {
                    DiagnosticUtility.Trace.JobHostOpening();

                    // Rejects opening after Dispose has run.
                    EnsureState();
                    // Metadata is loaded before any component starts, so a missing or failing
                    // provider stops Open early.
                    EnsureMetadata();
                    
                    if (context == null)
                    {
                        context = new JobHostContext(this);
                    }

                    // Components are built before the manager loads, and opened before the manager
                    // opens.
                    LoadComponents();
                    this.manager.Load();
                    OpenComponents();
                    this.manager.Open();

                    opened = true;

                    DiagnosticUtility.Trace.JobHostOpened();
                }
            }
        }
        public void Close()
        {
            lock (lockObject)
            {
                if (opened)
                {
                    DiagnosticUtility.Trace.JobHostClosing();

                    // Shutdown runs in the reverse order of Open: the manager stops first, then
                    // the components.
                    manager.Close();
                    CloseComponents();

                    opened = false;

                    DiagnosticUtility.Trace.JobHostClosed();
                }
            }
        }
        public object GetService(Type serviceType)
        {
            return serviceProvider.GetService(serviceType);
        }
        public void Dispose()
        {
            // Interlocked.Exchange lets only the first Dispose call, even among concurrent ones,
            // do the cleanup.
            if (Interlocked.Exchange(ref disposed, 1) == 0)
            {
                handlerFactories.Dispose();
                manager.Dispose();
                // Components are disposed newest first, mirroring the order they were added.
                for (int index = components.Count - 1; index >= 0; index--)
                {
                    IDisposable disposable = components[index] as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                components.Clear();
            }
        }

        private void LoadComponents()
        {
            // Any components left from an earlier load are closed and cleared first, so a reopen
            // does not keep stale components next to the new ones.
            CloseComponents();
            foreach (var component in JobHostComponentFactory.CreateComponents(context))
            {
                this.components.Add(component);
            }
        }
        private void OpenComponents()
        {
            foreach (var component in this.components)
            {
                OpenComponent(component);
            }
        }
        private void OpenComponent(IJobHostComponent component)
        {
            Type componentType = component.GetType();
            try
            {
                DiagnosticUtility.Trace.JobHostComponentOpening(componentType);
                component.Open();
            }
            catch (Exception exc)
            {
                DiagnosticUtility.Trace.JobHostFailedToOpenComponent(componentType, exc);
                // The failure is traced and rethrown wrapped. Open exits before opened is set, so
                // a later Open starts again from LoadComponents, which first closes the components
                // loaded this time.
                throw ThrowUtil.JobHostFailedToOpenComponent(component.GetType(), exc);
            }
        }
        private void CloseComponents()
        {
            for (int index = components.Count - 1; index >= 0; index--)
            {
                CloseComponent(components[index]);
            }
            components.Clear();
        }
        private void CloseComponent(IJobHostComponent component)
        {
            Type componentType = component.GetType();
            try
            {
                DiagnosticUtility.Trace.JobHostComponentClosing(componentType);
                component.Close();
            }
            catch (Exception exc)
            {
                // Close failures are only traced, so the remaining components are still closed.
                DiagnosticUtility.Trace.JobHostFailedToCloseComponent(componentType, exc);
            }
        }
        private void EnsureState()
        {
            if (this.disposed == 1)
            {
                throw ThrowUtil.JobHostAlreadyDisposed();
            }
        }
        private void EnsureMetadata()
        {
            // Metadata is cached after the first successful load. A failure leaves it null, so the
            // next access tries again.
            if (this.metadata == null)
            {
                IJobHostDataProvider dataProvider = (IJobHostDataProvider)this.GetService(typeof(IJobHostDataProvider));
                if (dataProvider == null)
                {
                    throw ThrowUtil.JobHostDataProviderRequired(typeof(IJobHostDataProvider));
                }
                try
                {
                    // The asynchronous provider call is awaited synchronously on the calling
                    // thread.
                    this.metadata = dataProvider.GetJobHostAsync(id).GetAwaiter().GetResult();
                }
                catch (Exception exc)
                {
                    DiagnosticUtility.Trace.JobHostFailedToGetHostMetadata(exc);
                    throw ThrowUtil.JobHostFailedToGetHostMetadata(exc);
                }
            }
        }
    }
}
