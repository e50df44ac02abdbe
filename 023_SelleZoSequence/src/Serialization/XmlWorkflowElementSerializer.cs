/*
 * Public entry point that forwards all work to an XmlWorkflowElementSerializerInternal instance.
 * It adds argument checks and exposes the inner instance's options and events. The events forward
 * add and remove, and Options reads through, so both always refer to whichever inner serializer is
 * current. SetSerializer replaces that instance, so handlers and option changes made before the
 * swap stay with the old one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Serialization
{
    /// <summary>
    /// Serializes and deserializes <see cref="WorkflowElement"/> objects into/from XML documents.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
    public class XmlWorkflowElementSerializer 
    {
        /// <summary>
        /// Read at every call rather than cached, so a replacement made by SetSerializer takes
        /// effect for the next operation.
        /// </summary>
        private XmlWorkflowElementSerializerInternal serializer;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlWorkflowElementSerializer"/> class.
        /// </summary>
        public XmlWorkflowElementSerializer()
        {
            serializer = new XmlWorkflowElementSerializerInternal();
        }

        /// <summary>
        /// The namespace the inner serializer puts on every workflow element tag it writes.
        /// </summary>
        internal static string NamespaceURI
        {
            get { return XmlWorkflowElementSerializerInternal.NamespaceURI; }
        }

        /// <summary>
        /// Gets the serialization options.
        /// </summary>
        /// <value>The serialization options.</value>
        public WorkflowElementSerializerOptions Options
        {
            // Returns the inner instance's options object itself, so changes made here affect the
            // next Serialize call.
            get { return serializer.Options; }
        }

        #region serialization events

        /// <summary>
        /// Occurs after a <see cref="WorkflowElement"/> is serialized.
        /// </summary>
        public event EventHandler<WorkflowElementSerializerEventArgs> WorkflowElementSerialized
        {
            // No delegate is stored here; subscribing attaches directly to the current inner
            // serializer's event.
            add { serializer.WorkflowElementSerialized += value; }
            remove { serializer.WorkflowElementSerialized -= value; }
        }

        /// <summary>
        /// Occurs after a <see cref="WorkflowElement"/> is deserialized.
        /// </summary>
        public event EventHandler<WorkflowElementSerializerEventArgs> WorkflowElementDeserialized
        {
            add { serializer.WorkflowElementDeserialized += value; }
            remove { serializer.WorkflowElementDeserialized -= value; }
        }

        /// <summary>
        /// Occurs when an exception is raised during serialization of a <see cref="WorkflowElement"/>.
        /// </summary>
        public event EventHandler<WorkflowElementSerializerErrorEventArgs> WorkflowElementSerializationError
        {
            add { serializer.WorkflowElementSerializationError += value; }
            remove { serializer.WorkflowElementSerializationError -= value; }
        }

        /// <summary>
        /// Occurs when an exception is raised during deserialization of a <see cref="WorkflowElement"/>.
        /// </summary>
        public event EventHandler<WorkflowElementSerializerErrorEventArgs> WorkflowElementDeserializationError
        {
            add { serializer.WorkflowElementDeserializationError += value; }
            remove { serializer.WorkflowElementDeserializationError -= value; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Serializes the specified <see cref="WorkflowElement"/> into the specified <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The XmlWriter we should serialize to.</param>
        /// <param name="workflowElement">The workflow element to be serialized.</param>
        public void Serialize(XmlWriter writer, WorkflowElement workflowElement)
        {
            // Guard rejects a null writer or element before any XML is written.
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("workflowElement", workflowElement);

            serializer.Serialize(writer, workflowElement);
        }

        /// <summary>
        /// Deserializes a <see cref="WorkflowElement"/> using the specified <see cref="XmlReader"/>.
        /// </summary>
        /// <param name="reader">The  XmlReader through which the  <see cref="WorkflowElement"/> should be deserialized.</param>
        /// <returns>
        /// The deserialized <see cref="WorkflowElement"/>.
        /// </returns>
        public WorkflowElement Deserialize(XmlReader reader)
        {
            Guard.ArgumentNotNull("reader", reader);

            // The reader may sit before the root element; the inner Deserialize first moves to
            // content and fixes parent-child links once the whole tree is built.
            return serializer.Deserialize(reader);
        }

        /// <summary>
        /// Swaps the implementation, for example for a subclass that overrides ResolveType or
        /// CreatePropertyBag. Handlers subscribed earlier are not moved to the new instance.
        /// </summary>
        internal void SetSerializer(XmlWorkflowElementSerializerInternal serializer)
        {
            this.serializer = serializer;
        }

        #endregion
    }
}
