/*
 * Maps between contract types and their names for the dynamic proxy framework. The constructor
 * computes the type list once: the public types in the contracts namespace of the assembly that
 * holds AzureServiceBusClient. Types from that assembly are named by their short name, and short
 * names are resolved by adding the contracts namespace. Any other type uses its assembly-qualified
 * name.
 */
namespace SelleZo.Sequence.AzureServiceBus.Dynamic
{
    using System;
    using System.Linq;
    using System.Reflection;
    using SelleZo.Sequence.AzureServiceBus.Contracts;
    using SelleZo.Sequence.AzureServiceBus.Utility;
    using SelleZo.Sequence.Dynamic;

    internal sealed class AzureServiceBusConsumerProxyTypeResolver : IDynamicProxyTypeResolver
    {
        internal const string ContractsNs = "http://schemas.sellezo.com/sequence/azureservicebus/2019/01/contracts";
        /// <summary>
        /// Used both to filter the exposed types and to expand short names in ResolveType.
        /// </summary>
        internal const string ContractsClrNamespace = "SelleZo.Sequence.AzureServiceBus.Contracts";

        private readonly Assembly azureServiceBusClientAssembly;
        private readonly Type[] types;

        internal AzureServiceBusConsumerProxyTypeResolver()
        {
            this.AzureServiceBusClientType = typeof(AzureServiceBusClient);
            this.azureServiceBusClientAssembly = AzureServiceBusClientType.Assembly;
            // The list includes abstract types and interfaces such as MessageBodyContent and
            // IStringContent; the formatter only drops open generic definitions.
            this.types = azureServiceBusClientAssembly.GetTypes().Where(t => t.IsPublic && (t.Namespace == ContractsClrNamespace)).ToArray();
        }

        internal Type AzureServiceBusClientType { get; }

        #region IDynamicProxyTypeResolver Members

        public Type[] GetTypes()
        {
            // Returns the cached array itself, not a copy.
            return types;
        }

        public Type ResolveType(string typeName)
        {
            Guard.ArgumentNotNullOrEmpty(nameof(typeName), typeName);

            // Only a comma after the first character counts. In "A.B, C", the text "A.B" is looked
            // up in the client assembly and the assembly name after the comma is not used. A
            // leading comma falls through to the prefix path.
            var offset = typeName.IndexOf(',');

            if (offset > 0)
            {
                return azureServiceBusClientAssembly.GetType(typeName.Substring(0, offset));
            }

            // A short name is prefixed with the contracts namespace, e.g. "JsonBody" becomes
            // "SelleZo.Sequence.AzureServiceBus.Contracts.JsonBody".
            return azureServiceBusClientAssembly.GetType($"{ContractsClrNamespace}.{typeName}");
        }

        public string ResolveTypeName(Type type)
        {
            Guard.ArgumentNotNull(nameof(type), type);

            // Any type from the client assembly gets its short Name, which ResolveType expands
            // with the contracts namespace; for example JsonBody is written as "JsonBody".
            if (type.Assembly == azureServiceBusClientAssembly)
            {
                return type.Name;
            }
            return type.AssemblyQualifiedName;
        }

        #endregion IDynamicProxyTypeResolver Members
    }
}
