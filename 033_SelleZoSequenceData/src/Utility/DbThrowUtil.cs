/*
 * Static factory methods that build the exceptions the data layer raises, so a call site can throw
 * the returned value. Most messages come from the Rs resource class, and methods that insert a
 * value into the text format it with RsUtil.Format. The Service Broker message is a literal string
 * instead. Most methods produce an InvalidOperationException. The others produce a
 * NotSupportedException, the data layer's DbException or a plain Exception.
 */
using System;
using System.Reflection;

namespace SelleZo.Sequence.Data.Utility
{
    static class DbThrowUtil
    {
        internal static Exception ElementAleradyAdded(DataKey key)
        {
            return new InvalidOperationException(Rs.ExElementAlreadyExist);
        }

        /// <summary>
        /// Wraps the given text in the data layer's DbException with no resource lookup.
        /// </summary>
        internal static Exception DbException(string mesasge)
        {
            return new DbException(mesasge);
        }

        /// <summary>
        /// Keeps the original error as the inner exception, so its type and stack trace stay
        /// reachable from the DbException.
        /// </summary>
        internal static Exception DbException(string message, Exception innerException)
        {
            return new DbException(message, innerException);
        }

        internal static Exception DataProviderExecuteXmlReaderNotSupported()
        {
            return new NotSupportedException(Rs.ExDataProviderExecuteXmlReaderNotSupported);
        }

        /// <summary>
        /// Puts the key-value text that could not be parsed into the formatted message, so the
        /// failing input shows in the error.
        /// </summary>
        internal static Exception SqlWfExecutionFailedToParseDataRecValue(string keyValueString)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExSqlWfExecutionFailedToParseDataRecValue, keyValueString));
        }

        internal static Exception SqlWfExecutionDataRecValuePartCannotBeNull()
        {
            return new InvalidOperationException(Rs.ExSqlWfExecutionDataRecValuePartCannotBeNull);
        }

        internal static Exception PersistedProperyBagInvalidKey()
        {
            return new InvalidOperationException(Rs.ExPersistedProperyBagInvalidKey);
        }

        /// <summary>
        /// Uses the caller's message unchanged on a base Exception rather than a resource string.
        /// </summary>
        internal static Exception TableDoesNotExist(string message)
        {
            return new Exception(message);
        }

        /// <summary>
        /// The property name is formatted into the resource message to identify which read-only
        /// property was written.
        /// </summary>
        internal static Exception EntityBasePropertyIsReadOnly(string propertyName)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExEntityBasePropertyIsReadOnly, propertyName));
        }

        internal static Exception PropertyDeclaringTypeIsValueType()
        {
            return new InvalidOperationException(Rs.ExPropertyDeclaringTypeIsValueType);
        }

        internal static Exception PropertyIsIndexed()
        {
            return new InvalidOperationException(Rs.ExPropertyIsIndexed);
        }

        internal static Exception PropertyIsStatic()
        {
            return new InvalidOperationException(Rs.ExPropertyIsStatic);
        }

        internal static Exception PropertyNoGetter()
        {
            return new InvalidOperationException(Rs.ExPropertyNoGetter);
        }

        internal static Exception PropertyNoSetter()
        {
            return new InvalidOperationException(Rs.ExPropertyNoSetter);
        }

        internal static Exception PropertyUnsupportedForm()
        {
            return new InvalidOperationException(Rs.ExPropertyUnsupportedForm);
        }

        internal static Exception PropertyUnsupportedType()
        {
            return new InvalidOperationException(Rs.ExPropertyUnsupportedType);
        }

        /// <summary>
        /// Builds a message from the resource name and the assembly's full name, and raises the
        /// exception here instead of returning it.
        /// </summary>
        internal static Exception ResourceFileDoesNotExist(string resourceName, Assembly assembly)
        {
            throw new InvalidOperationException(RsUtil.Format(Rs.ExResourceFileDoesNotExist, resourceName, assembly.FullName));
        }

        internal static Exception SqlDatabaseBrokerDisabled()
        {
            // The message names the ALTER DATABASE ... SET ENABLE_BROKER statement that turns
            // Service Broker on.
            return new InvalidOperationException("Service Broker is disabled in the database; SQL notifications need it (ALTER DATABASE ... SET ENABLE_BROKER).");
        }

        internal static Exception AsyncOperationsNotSupported()
        {
            // Raises a NotSupportedException with its default message directly instead of
            // returning it.
            throw new NotSupportedException();
        }
    }
}
