/*
 * A StringBody whose design-time binding is JsonBodyTypeBuilderBinding, so its text is edited and
 * parsed as a JSON string expression.
 */
namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    using System;
    using SelleZo.Sequence.AzureServiceBus.Dynamic;
    using SelleZo.Sequence.Dynamic;

    [Serializable]
    [TypeBuilderBinding(typeof(SelleZo.Sequence.AzureServiceBus.Dynamic.JsonBodyTypeBuilderBinding))]
    public class JsonBody : StringBody
    {
        public JsonBody()
        { }
    }
}
