/*
 * Registers the data-stream module with the access-control service and offers shortcuts to fetch
 * that module, its resource authorization manager, and the security of one data stream.
 * Registration passes a callback that builds the module from a context. The module has one
 * authorized component, whose actions come from DataStreamsAuthorizedActions under a default
 * resource policy, and a resolver that identifies data streams by their Guid Id.
 */
using System;

namespace SelleZo.Sequence.DataStreams.Security.AccessControl
{
    using SelleZo.Sequence.Security.AccessControl;
    using SelleZo.Sequence.Security;

    public static class DataStreamAccessControlModuleExtensions
    {
        /// <summary>
        /// The same id keys registration and every lookup below, so changing it moves both sides
        /// together.
        /// </summary>
        internal static readonly Guid DataStreamModuleId = new Guid("E5DF5F03-DB96-457B-9567-A74AC089A2CC");
        internal static readonly string DataStreamModuleName = "SelleZo.Sequence.DataStreams";
        internal static readonly Guid DataStreamComponentId = new Guid("E5DF5F03-DB96-457B-9567-A74AC089A2CC");
        internal static readonly string DataStreamComponentName = "SelleZo.Sequence.DataStreams";

        internal static void RegisterDataStreamModule(this IAccessControlService accessControlService)
        {
            // The module is built inside a callback, from whatever context the service passes in.
            accessControlService.RegisterModule(
                DataStreamModuleId,
                context => new AccessControlModuleBuilder()
                {
                    ModuleId = DataStreamModuleId,
                    ModuleQualifiedName = DataStreamModuleName,
                    ResourceIdResolver = DataStreamResourceIdResolver.Instance,
                    Components =
                    {
                        new AuthorizedComponentBuilder()
                        {
                            ComponentId = DataStreamComponentId,
                            ComponentQualifiedName = DataStreamComponentName,
                            ActionSetType = typeof(DataStreamsAuthorizedActions),
                            Policies = { new DefaultResourceAuthorizationPolicyBuilder() }
                        }
                    }
                }
                .Build(context));
            
        }

        public static AccessControlModule GetDataStreamModule(this IAccessControlService service)
        {
            return service.GetModule(DataStreamModuleId);
        }

        public static ResourceAuthorizationManager GetDataStreamAuthorizationManager(this IAccessControlService service)
        {
            return service.GetDataStreamModule().GetResourceAuthorizationManager();
        }

        public static ResourceSecurity GetDataStreamSecurity(this IAccessControlService service, DataStream dataStream)
        {
            return service.GetResourceSecurity(
                DataStreamModuleId,
                dataStream);
        }

        private class DataStreamResourceIdResolver : DefaultResourceIdResolver
        {
            /// <summary>
            /// Single stateless instance shared by the module registration.
            /// </summary>
            internal static DataStreamResourceIdResolver Instance { get; } = new DataStreamResourceIdResolver();

            private DataStreamResourceIdResolver()
            {
            }

            /// <summary>
            /// A data stream resolves to a Guid resource id built from its Id; any other object
            /// falls back to the default resolver.
            /// </summary>
            public override ResourceId Resolve(object resource)
            {
                DataStream dataStream = resource as DataStream;
                if (dataStream != null)
                {
                    return new ResourceId<Guid>(dataStream.Id);
                }

                return base.Resolve(resource);
            }
        }
    }
}
