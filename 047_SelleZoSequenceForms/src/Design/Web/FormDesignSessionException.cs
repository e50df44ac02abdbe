/*
 * An internal, sealed exception type with the usual constructors, so it can be raised with no
 * message, with a message, or with a message and an inner cause.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Forms.Design.Web
{
    [Serializable]
    internal sealed class FormDesignSessionException : Exception
    {
        public FormDesignSessionException()
        {
        }

        public FormDesignSessionException(string message) : base(message)
        {
        }

        public FormDesignSessionException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// This constructor is private by default and is used only when the exception is
        /// deserialized, to restore its data. It is needed because Exception implements
        /// ISerializable.
        /// </summary>
        FormDesignSessionException(SerializationInfo serializationInfo, StreamingContext serializationContext)
            : base(serializationInfo, serializationContext)
        {
        }
    }
}
