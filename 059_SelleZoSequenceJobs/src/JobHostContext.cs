/*
 * Gives jobs and components a read-only view of their host: every property and GetService forward
 * to the JobHost on each call, so values follow the host instead of being captured when the
 * context is built.
 */
using System;
using SelleZo.Sequence.Jobs.Utility;

namespace SelleZo.Sequence.Jobs
{
    //
    // IMPLEMENTATION
    //
    public sealed class JobHostContext : IServiceProvider
    {
        //
        // FIELDS
        //
        private readonly JobHost host;

        //
        // CONSTRUCTORS
        //
        
        internal JobHostContext(JobHost host)
        {
            this.host = host;
        }

        //
        // PROPERTIES
        //
        public JobManager Manager
        {
            get => host.Manager;
        }

        public Guid Id
        {
            get => host.Id;
        }
        public string Name
        {
            get => host.Name;
        }
        public string DisplayName
        {
            get => host.DisplayName;
        }
        public string ManagementServiceUri
        {
            get => host.ManagementServiceUri;
        }
        public JobHandlerFactories HandlerFactories
        {
            get => host.HandlerFactories;
        }
        /// <summary>
        /// Internal, so the key is visible only inside this assembly.
        /// </summary>
        internal string SecretKey
        {
            get => host.SecretKey;
        }

        //
        // PUBLIC METHODS
        //
        public object GetService(Type serviceType) 
        {
            // Job's constructor asks this for an ITaskSchedulerFactory and falls back to a default
            // factory when none is returned.
            return host.GetService(serviceType);
        }
    }
}
