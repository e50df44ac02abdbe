/*
 * Decides whether a caught exception may be handled and retried or must be rethrown.
 * SqlConnectionProvider uses it to choose between waiting for another attempt and propagating the
 * error when a connection fails to open.
 */
namespace SelleZo.Sequence.Notifications.Sql
{
    using System;
    using System.Data.SqlClient;
    using System.Threading;

    internal static class ExceptionExtensions
    {
        private static readonly Type AccessViolationType = typeof(AccessViolationException);
        private static readonly Type StackOverflowType = typeof(StackOverflowException);
        private static readonly Type OutOfMemoryType = typeof(OutOfMemoryException);
        private static readonly Type ThreadAbortType = typeof(ThreadAbortException);
        private static readonly Type NullReferenceType = typeof(NullReferenceException);
        private static readonly Type SecurityType = typeof(System.Security.SecurityException);
        private static readonly Type SqlType = typeof(SqlException);

        /// <summary>
        /// Returns false for the listed runtime types and for SecurityException or any subtype of
        /// it. A SqlException counts as catchable only when its ErrorCode equals the constant
        /// above. The other checks compare exact types, so a subclass of one of the listed types
        /// still passes as catchable.
        /// </summary>
        public static bool IsCatchableExceptionType(this Exception e)
        {
            const int AdoNetErrorMessageTooLong = -2146232060;

            Type type = e.GetType();

            return type != StackOverflowType &&
                type != OutOfMemoryType &&
                type != ThreadAbortType &&
                type != NullReferenceType &&
                type != AccessViolationType &&
                !SecurityType.IsAssignableFrom(type) &&
                (type != SqlType || ((SqlException)e).ErrorCode == AdoNetErrorMessageTooLong);
        }
    }
}
