using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    ///  Represents the output parameters for the <see cref="DataManagerControl.DataContextManagerUpdated"/> event.
    /// </summary>
    public sealed class DataManagerControlStatusEventArgs : CancelEventArgs
    {

        /// <summary>
        /// Null when the submit succeeded. DataManagerControl passes the caught exception, or null
        /// when nothing was thrown.
        /// </summary>
        private Exception exception;
        /// <summary>
        /// Defaults to false. DataManagerControl reads it only when Exception is non-null, and
        /// rethrows that exception when it is still false after the Updated handlers run.
        /// </summary>
        private bool exceptionHandled;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataManagerControlStatusEventArgs"/> class.
        /// </summary>
        public DataManagerControlStatusEventArgs()
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataManagerControlStatusEventArgs"/> class with the specified exception.
        /// </summary>
        /// <param name="exception">Any exception that occurred during insert, update or delete operation.</param>
        public DataManagerControlStatusEventArgs( Exception exception )
        {
            this.exception = exception;
        }

        /// <summary>
        /// Gets any exception that occurred on DataContextManager.
        /// </summary>
        /// <value>Any exception that occurred on DataContextManager on Insert, Update or delete operation.</value>
        public Exception Exception
        {
            get
            {
                return exception;
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether or not the exception has been handled.
        /// </summary>
        /// <value><see langword="true"/> to discontinue propagation of the exception; otherwise, <see langword="false"/>.</value>
        public bool ExceptionHandled
        {
            get
            {
                return exceptionHandled;
            }
            set
            {
                exceptionHandled = value;
            }
        }
    }
}
