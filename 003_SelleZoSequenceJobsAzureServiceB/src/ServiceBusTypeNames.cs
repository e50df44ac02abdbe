/*
 * Holds two assembly-qualified type names as string constants, one for the listener command's web
 * designer and one for the job handler factory. Each gives the full type name, then its assembly
 * name, version, culture and public key token.
 */
namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    /// <summary>
    /// Follows the convention: [Type].[Member]
    /// </summary>
    internal static class ServiceBusTypeNames
    {
        internal const string AzureServiceBusListenerCommandDesigner = "SelleZo.Sequence.Jobs.AzureServiceBus.Design.Web.AzureServiceBusListenerCommandWebDesigner, SelleZo.Sequence.Jobs.AzureServiceBus.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string AzureServiceBusJobHandler = "SelleZo.Sequence.Jobs.AzureServiceBus.AzureServiceBusListenerJobHandlerFactory, SelleZo.Sequence.Jobs.AzureServiceBus, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
    }
}
