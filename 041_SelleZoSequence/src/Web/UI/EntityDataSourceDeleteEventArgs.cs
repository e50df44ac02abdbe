using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Web.UI
{

    /// <summary>
    /// Represents the output parameters for the <see cref="EntityDataSource.Deleting"/> event.
    /// </summary>
    public class EntityDataSourceDeleteEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Each constructor sets only one field. An instance carries either an original object or
        /// an exception, and the other stays null.
        /// </summary>
        private object originalObject;
        private EntityDataSourceValidationException exception;

        /// <summary>
        /// Defaults to false. It only has meaning on instances built with an exception; on the
        /// others Exception is null.
        /// </summary>
        private bool exceptionHandled;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceDeleteEventArgs"/> class with the original object to delete.
        /// </summary>
        /// <param name="originalObject">The object that will be deleted when the operation proceeds.</param>
        public EntityDataSourceDeleteEventArgs( object originalObject )
        {
            this.originalObject = originalObject;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceDeleteEventArgs"/> class with the specified exception.
        /// </summary>
        /// <param name="exception">Any exception that occurred during the delete operation on the associated DataContext.</param>
        public EntityDataSourceDeleteEventArgs( EntityDataSourceValidationException exception )
        {
            // In this form OriginalObject is null, so handlers reacting to a failure cannot read
            // the deleted object from here.
            this.exception = exception;
        }

        /// <summary>
        /// Gets the instance of the class that represents the original, unmodified database row in the database for the row 
        /// that the user intends to delete passed.
        /// </summary>
        /// <value>The object that will be deleted when the operation proceeds.</value>
        public object OriginalObject
        {
            get
            {
                return originalObject;
            }
        }

        /// <summary>
        /// Gets any <see cref="EntityDataSourceValidationException"/> instance that occurred on the associated DataContext.
        /// </summary>
        /// <value>Any exception that occurred on the associated DataContext during the delete operation.</value>
        public EntityDataSourceValidationException Exception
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
