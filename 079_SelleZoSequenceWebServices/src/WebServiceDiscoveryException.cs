/*
 * Custom serializable exception that carries only a message and an optional inner exception,
 * adding no state of its own.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Web.Services
{
    [Serializable]
    public class WebServiceDiscoveryException : Exception
    {
        public WebServiceDiscoveryException()
        {
        }

        public WebServiceDiscoveryException(string message)
            : base(message)
        {
        }

        public WebServiceDiscoveryException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// The runtime serializer calls this to rebuild an instance, and the base class restores
        /// the message and inner exception from the stored data.
        /// </summary>
        protected WebServiceDiscoveryException(SerializationInfo serializationInfo, StreamingContext serializationContext)
            : base(serializationInfo, serializationContext)
        {
        }
    }
}
