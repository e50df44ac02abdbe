/*
 * Workflow element XML serializer that uses a data-stream persisted property bag for any type
 * implementing IPersistedWorkflowElement and the base bag for all other types. It exposes the base
 * Serialize and Deserialize to internal callers unchanged.
 */
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Serialization;
using System;
using System.Xml;

namespace SelleZo.Sequence.DataStreams.Serialization
{
    internal sealed class DataStreamXmlWorkflowElementSerializer : XmlWorkflowElementSerializerInternal
    {
        internal DataStreamXmlWorkflowElementSerializer()
            : base()
        {
        }

        internal override IPropertyBag CreatePropertyBag(Type type)
        {
            if (typeof(IPersistedWorkflowElement).IsAssignableFrom(type))
            {
                return new DataStreamPersistedPropertyBag();
            }
            return base.CreatePropertyBag(type);
        }

        internal void Serialize(XmlWriter writer, WorkflowElement workflowElement)
        {
            base.Serialize(writer, workflowElement);
        }

        internal WorkflowElement Deserialize(XmlReader reader)
        {
            return base.Deserialize(reader);
        }
    }
}
