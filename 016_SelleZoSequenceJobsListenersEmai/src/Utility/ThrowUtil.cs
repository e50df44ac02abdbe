/*
 * Builds standard exceptions for Guard and other callers. Every method returns the exception
 * instead of throwing it, so call sites write throw ThrowUtil.X(...).
 */
using System;
using SelleZo.Sequence.Jobs.Listeners.Email.Design;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Utility
{
    static class ThrowUtil
    {
        internal static Exception ArgumentException(string message, string paramName)
        {
            return new ArgumentException(message, paramName);
        }

        internal static Exception ArgumentNullException(string paramName)
        {
            return new ArgumentNullException(paramName);
        }

        /// <summary>
        /// The arguments swap places here: the framework constructor takes the parameter name first
        /// and the message second.
        /// </summary>
        internal static Exception ArgumentNullException(string message, string paramName)
        {
            return new ArgumentNullException(paramName, message);
        }

        /// <summary>
        /// The parameter name becomes the exception's message here, not its ParamName.
        /// </summary>
        internal static Exception ArgumentArrayEmpty(string paramName)
        {
            return new ArgumentException(paramName);
        }

        internal static Exception ArgumentOutOfRangeException()
        {
            return new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// The single string reaches ArgumentOutOfRangeException's parameter-name constructor,
        /// which matches how Guard passes a parameter name.
        /// </summary>
        internal static Exception ArgumentOutOfRangeException(string message)
        {
            return new ArgumentOutOfRangeException(message);
        }

        internal static Exception ArgumentMustBeOfType(string argument, Type type)
        {
            // The resource template receives the argument name and the type's full name as its two
            // format arguments.
            return new ArgumentException(RsUtil.Format(Rs.ExCommonArgumentMustBeOfType, argument, type.FullName));
        }

        internal static Exception JobHostAlreadyDisposed()
        {
            return new ObjectDisposedException(null);
        }

        internal static Exception JobInstanceAlreadyStarted()
        {
            return new InvalidOperationException("ExJobInstanceAlreadyStarted");
        }

        internal static Exception CommandNotRegistered(Type commandType)
        {
            return new InvalidOperationException("ExCommandHandlerNotRegistered");
        }
    }
}
