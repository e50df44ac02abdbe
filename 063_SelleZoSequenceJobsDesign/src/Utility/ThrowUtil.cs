/*
 * Factory methods that build exception objects without throwing them. Callers write throw
 * ThrowUtil.X(...), which keeps the throw visible to the compiler's flow analysis, so no return
 * value is needed after it. The groups cover argument errors, a disposed host, a job instance
 * started twice and an unregistered command type.
 */
using System.Linq.Expressions;
using System;

namespace SelleZo.Sequence.Jobs.Design.Utility
{
    internal static class ThrowUtil
    {
        internal static Exception ArgumentException(string message, string paramName)
        {
            // The message comes first and the parameter name second, matching the
            // ArgumentException constructor directly.
            return new ArgumentException(message, paramName);
        }

        internal static Exception ArgumentNullException(string paramName)
        {
            return new ArgumentNullException(paramName);
        }

        /// <summary>
        /// Creates an instance of <see cref="ArgumentNullException"/>.
        /// </summary>
        internal static Exception ArgumentNullException(string message, string paramName)
        {
            // The ArgumentNullException constructor takes the parameter name first and the message
            // second, so the two arguments are swapped here to match it.
            return new ArgumentNullException(paramName, message);
        }
        /// <summary>
        /// Create an instance of <see cref="ArgumentException"/> of the list being empty.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <exception cref="ArgumentException">
        /// The list is empty.
        /// </exception>
        internal static Exception ArgumentArrayEmpty(string paramName)
        {
            return new ArgumentException(paramName);
        }

        internal static Exception ArgumentOutOfRangeException()
        {
            return new ArgumentOutOfRangeException();
        }

        internal static Exception ArgumentOutOfRangeException(string message)
        {
            return new ArgumentOutOfRangeException(message);
        }

        internal static Exception ArgumentMustBeOfType(string argument, Type type)
        {
            // Passes the argument name and type.FullName as the two format arguments through
            // RsUtil.Format, so very long values are shortened before they reach the message.
            return new ArgumentException(RsUtil.Format(Rs.ExCommonArgumentMustBeOfType, argument, type.FullName));
        }
        
        // --------------------------------------------
        // Service Host
        // --------------------------------------------

        internal static Exception JobHostAlreadyDisposed()
        {
            return new ObjectDisposedException(null);
        }
        
        // --------------------------------------------
        // Job
        // --------------------------------------------

        internal static Exception JobInstanceAlreadyStarted()
        {
            // The message is the literal text ExJobInstanceAlreadyStarted and is not looked up
            // through RsUtil.
            return new InvalidOperationException("ExJobInstanceAlreadyStarted");
        }

        // --------------------------------------------
        // Command
        // --------------------------------------------

        internal static Exception CommandNotRegistered(Type commandType)
        {
            return new InvalidOperationException("ExCommandHandlerNotRegistered");
        }
    }
}
