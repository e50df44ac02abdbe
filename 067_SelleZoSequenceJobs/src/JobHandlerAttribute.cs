/*
 * Class-only attribute naming the handler type for a command, with an optional context mode. There
 * are four constructors, taking a string or a Type, each with or without a mode. A Type argument
 * is stored as its assembly-qualified name, so HandlerType is always a string.
 */
using System;

namespace SelleZo.Sequence.Jobs
{
    /// <summary>
    /// Defines the entry Job Handler for a given Job Command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class JobHandlerAttribute : Attribute
    {
        private string handlerType;
        /// <summary>
        /// Stays at Default (0) when a constructor without a mode is used.
        /// </summary>
        private JobHandlerContextMode handlerContextMode;

        public JobHandlerAttribute(string handlerType)
        {
            // A null or empty string throws ArgumentException, with the parameter name as its
            // message.
            if (string.IsNullOrEmpty(handlerType))
                throw new ArgumentException("handlerType");

            this.handlerType = handlerType;
        }

        /// <summary>
        /// A null Type throws ArgumentNullException, not ArgumentException as the string overloads
        /// do.
        /// </summary>
        public JobHandlerAttribute(Type handlerType)
        {
            if (handlerType == null)
                throw new ArgumentNullException("handlerType");

            this.handlerType = handlerType.AssemblyQualifiedName;
        }

        public JobHandlerAttribute(string handlerType, JobHandlerContextMode handlerContextMode)
        {
            if (string.IsNullOrEmpty(handlerType))
                throw new ArgumentException("handlerType");

            this.handlerType = handlerType;
            this.handlerContextMode = handlerContextMode;
        }

        public JobHandlerAttribute(Type handlerType, JobHandlerContextMode handlerContextMode)
        {
            if (handlerType == null)
                throw new ArgumentNullException("handlerType");

            this.handlerType = handlerType.AssemblyQualifiedName;
            this.handlerContextMode = handlerContextMode;
        }

        public string HandlerType
        {
            get { return this.handlerType; }
        }

        public JobHandlerContextMode HandlerContextMode
        {
            get { return this.handlerContextMode; }
        }
    }
}
