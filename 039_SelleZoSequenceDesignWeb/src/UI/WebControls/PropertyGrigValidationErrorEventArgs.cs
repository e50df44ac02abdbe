/*
 * Event data for a property value error: it carries the thrown exception, the value involved and
 * the descriptor context, all fixed at construction.
 */
using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class PropertyGrigValidationErrorEventArgs : EventArgs
    {
        Exception exception;
        ITypeDescriptorContext typeDescriptorContext;
        object value;
        bool exceptionHandled;

        public PropertyGrigValidationErrorEventArgs(Exception exception, object value, ITypeDescriptorContext typeDescriptorContext)
        {
            this.exception = exception;
            this.value = value;
            this.typeDescriptorContext = typeDescriptorContext;
        }

        public Exception Exception
        {
            get { return exception; }
        }

        public ITypeDescriptorContext TypeDescriptorContext
        {
            get { return typeDescriptorContext; }
        }

        public object Value
        {
            get { return value; }
        }

        /// <summary>
        /// The one settable member; it starts false, and a handler sets it to report that it dealt
        /// with the exception.
        /// </summary>
        public bool ExceptionHandled
        {
            get { return exceptionHandled; }
            set { exceptionHandled = value; }
        }
    }
}
