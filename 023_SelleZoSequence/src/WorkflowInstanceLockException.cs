/*
 * A sealed, serializable exception that only code in this assembly can construct, with or without
 * a wrapped inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence
{
    [Serializable]
    public sealed class WorkflowInstanceLockException : Exception
    {
        internal WorkflowInstanceLockException(string message) : base(message)
        {

        }

        internal WorkflowInstanceLockException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization formatters call this constructor to rebuild the exception's base state
        /// when deserializing it.
        /// </summary>
        private WorkflowInstanceLockException(SerializationInfo serializationInfo, StreamingContext serializationContext) : base(serializationInfo, serializationContext)
        {

        }
    }
}
