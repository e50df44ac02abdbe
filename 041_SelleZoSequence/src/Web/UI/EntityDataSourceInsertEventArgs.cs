using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Provides data for the <see cref="EntityDataSource.Inserting" /> event.
    /// </summary>
    public class EntityDataSourceInsertEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Exactly one of newObject and exception is set, depending on which constructor was used;
        /// the other stays null.
        /// </summary>
        private Object newObject;
        private EntityDataSourceValidationException exception;

        /// <summary>
        /// Starts false, as does the inherited Cancel. This class never reads it, so acting on it
        /// is up to the code that raised the event.
        /// </summary>
        private bool exceptionHandled;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceInsertEventArgs"/> class.
        /// </summary>
        /// <param name="newObject">The new object to be inserted.</param>
        public EntityDataSourceInsertEventArgs(object newObject)
        {
            this.newObject = newObject;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceInsertEventArgs"/> class
        /// using the specified exception that represents the validation error.
        /// </summary>
        /// <param name="exception">The validation error.</param>
        public EntityDataSourceInsertEventArgs(EntityDataSourceValidationException exception)
        {
            this.exception = exception;
        }

        /// <summary>
        /// Gets the new data object that is to be inserted.  This property is null
        /// if the constructor for <see cref="T:EntityDataSourceInsertEventArgs"/> that takes an exception is used.
        /// </summary>
        public Object NewObject
        {
            get { return this.newObject; }
        }

        /// <summary>
        /// Gets the validation exception.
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
