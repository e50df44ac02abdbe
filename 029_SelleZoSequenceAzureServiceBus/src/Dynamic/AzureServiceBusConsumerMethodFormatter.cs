/*
 * Serializes the single BrokeredMessage argument of proxied Send calls to XML and back with
 * DataContractSerializer. The known types are the contract types from the shared type resolver, so
 * derived bodies such as JsonContent or ByteArrayContent can round-trip through the abstract Body
 * property. Request and response each get their own serializer, both built from the same known
 * types.
 */
namespace SelleZo.Sequence.AzureServiceBus.Dynamic
{
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml;
    using SelleZo.Sequence.Dynamic;

    internal sealed class AzureServiceBusConsumerMethodFormatter :
        IDynamicMethodRequestFormatter,
        IDynamicMethodResponseFormatter
    {
        private readonly DataContractSerializer serviceBusRequestMessageSerializer;
        private readonly DataContractSerializer serviceBusResponseMessageSerializer;

        internal AzureServiceBusConsumerMethodFormatter(AzureServiceBusConsumerProxyFactorySharedState state)
        {
            // Open generic definitions such as StringContent<T> are dropped because
            // DataContractSerializer rejects them as known types.
            var knownTypes = state.TypeResolver.GetTypes().Where(t => !t.IsGenericTypeDefinition);

            this.serviceBusRequestMessageSerializer = new DataContractSerializer(typeof(Contracts.BrokeredMessage), knownTypes);
            this.serviceBusResponseMessageSerializer = new DataContractSerializer(typeof(Contracts.BrokeredMessage), knownTypes);
        }

        object IDynamicMethodResponseFormatter.Deserialize(XmlReader reader, object instance, out object[] outputs)
        {
            outputs = null;
            // Send has no out parameters, so there are no outputs.
            return serviceBusResponseMessageSerializer.ReadObject(reader);
        }

        void IDynamicMethodResponseFormatter.Serialize(XmlWriter writer, object instance, object result, object[] outputs)
        {
            // Send returns void, so the response is always written as a null BrokeredMessage.
            serviceBusResponseMessageSerializer.WriteObject(writer, null);
        }

        void IDynamicMethodRequestFormatter.Serialize(XmlWriter writer, object instance, object[] inputs)
        {
            // Only the first input is written, matching the one-argument Send.
            serviceBusRequestMessageSerializer.WriteObject(writer, inputs[0]);
        }

        void IDynamicMethodRequestFormatter.Deserialize(XmlReader reader, object instance, out object[] inputs)
        {
            // Builds the one-element argument array that Send expects.
            inputs = new object[1];
            inputs[0] = serviceBusRequestMessageSerializer.ReadObject(reader);
        }
    }
}
