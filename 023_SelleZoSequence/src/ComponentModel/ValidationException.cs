/*
 * Exception that carries a ValidationError, raised when a throwing collection receives an error
 * whose Level is neither Warning nor Information.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.ComponentModel
{
    public class ValidationException : Exception
    {
        public ValidationException(): base() {}
        public ValidationException(string message) : base(message) {}
        protected ValidationException(SerializationInfo info, StreamingContext context) : base(info, context) {}
        public ValidationException(string message, Exception innerException) : base(message, innerException) {}

        /// <summary>
        /// Uses the error's ErrorText as the message and keeps the error for Error.
        /// </summary>
        public ValidationException(ValidationError error) : base(error.ErrorText)
        {
            this.error = error;
        }

        private ValidationError error;
        /// <summary>
        /// Null when any other constructor was used.
        /// </summary>
        public ValidationError Error {get {return error;}}
    }
}
