/*
 * Marks a string body as XML and binds a type builder binding to it.
 */
using System;
using SelleZo.Sequence.AzureServiceBus.Dynamic;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    [Serializable]
    [TypeBuilderBinding(typeof(XmlBodyTypeBuilderBinding))]
    public class XmlBody : StringBody
    {
    }
}
