using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Provides data for the <see cref="EntityDataSource.Updating" /> event.
    /// </summary>
    public class EntityDataSourceUpdateEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Either the two objects or the exception is set, never both; the exception constructor
        /// leaves both objects null.
        /// </summary>
        private object newObject;
        private object originalObject;
        private EntityDataSourceValidationException exception;

        /// <summary>
        /// Starts false, as does the inherited Cancel. It is only stored here, so the code that
        /// raised the event decides what a true value changes.
        /// </summary>
        private bool exceptionHandled;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:EntityDataSourceUpdateEventArgs"/> class
        /// using the specified exception that represents the validation error.
        /// </summary>
        /// <param name="exception">The validation error.</param>
        public EntityDataSourceUpdateEventArgs(EntityDataSourceValidationException exception)
        {
            this.exception = exception;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:EntityDataSourceUpdateEventArgs"/> class
        /// using the specified original object and new object.
        /// </summary>
        /// <param name="originalObject">The original object.</param>
        /// <param name="newObject">The new object to be updated.</param>
        public EntityDataSourceUpdateEventArgs(object originalObject, object newObject)
        {
            // Both objects are kept by reference, so a handler that changes their properties
            // changes the instances the caller goes on to use.
            this.originalObject = originalObject;
            this.newObject = newObject;
        }

        /// <summary>
        /// Gets the new object changes.
        /// </summary>
        public object NewObject
        {
            get { return this.newObject; }
        }

        /// <summary>
        /// Gets the original object.
        /// </summary>
        public object OriginalObject
        {
            get { return this.originalObject; }
        }

        /// <summary>
        /// Gets the validation exception if present.
        /// </summary>
        public EntityDataSourceValidationException Exception
        {
            get
            {
                return exception;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the exception is handled.
        /// </summary>
        /// <value><c>true</c> if exception is handled; otherwise, <c>false</c>.</value>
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
