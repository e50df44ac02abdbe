using System;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Provides data for <see cref="EntityDataSource.Selected" /> event.
    /// </summary>
    public class EntityDataSourceStatusEventArgs : EventArgs
    {
        private object result;
        /// <summary>
        /// -1 means no total row count was supplied. Only the (result, totalRowCount) constructor
        /// sets another value.
        /// </summary>
        private int totalRowCount = -1;
        private Exception exception;
        private bool exceptionHandled;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceStatusEventArgs" /> class.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public EntityDataSourceStatusEventArgs(Exception exception)
        {
            // This constructor leaves Result null, and the result constructors leave Exception
            // null, so a null Exception separates success from failure.
            this.exception = exception;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceStatusEventArgs" /> class.
        /// </summary>
        /// <param name="result">The result.</param>
        public EntityDataSourceStatusEventArgs(object result)
        {
            this.result = result;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceStatusEventArgs" /> class.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="totalRowCount">The total row count.</param>
        public EntityDataSourceStatusEventArgs(object result, int totalRowCount)
        {
            this.result = result;
            this.totalRowCount = totalRowCount;
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        public object Result
        {
            get { return this.result; }
        }

        /// <summary>
        /// Gets the total row count.
        /// </summary>
        /// <value>The total row count.</value>
        public int TotalRowCount
        {
            get { return totalRowCount; }
        }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>The exception.</value>
        public Exception Exception
        {
            get { return this.exception; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="EntityDataSourceStatusEventArgs"/> exception is handled.
        /// </summary>
        /// <value><c>true</c> if exception is handled; otherwise, <c>false</c>.</value>
        public bool ExceptionHandled
        {
            // Starts false and is changed only by a handler. This class never reads it, so acting
            // on it is up to the code that raised the event.
            get { return exceptionHandled; }
            set { exceptionHandled = value; }
        }
    }
}
