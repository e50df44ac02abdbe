/*
 * Helpers that create, but do not throw, the exceptions used in this assembly, so callers write
 * throw ThrowUtil.Name(). The general cases wrap the standard argument and not-supported
 * exceptions. The domain cases return InvalidOperationException with a message taken from the Rs
 * resources. Where a factory name is involved, RsUtil.Format places that name into the resource
 * message.
 */
namespace SelleZo.Sequence.AzureServiceBus.Utility
{
    using System;
    using System.Globalization;

    internal static class ThrowUtil
    {
        /// <summary>
        /// Thrown by the method invoker's asynchronous begin and end members.
        /// </summary>
        internal static Exception NotSupportedException()
        {
            return new NotSupportedException();
        }

        internal static Exception NotSupportedException(string message)
        {
            return new NotSupportedException(message);
        }

        internal static Exception ArgumentNullException(string message)
        {
            return new ArgumentNullException(message);
        }

        internal static Exception ArgumentException(string message)
        {
            // The single string becomes the exception message.
            return new ArgumentException(message);
        }

        internal static Exception ArgumentException(string message, string paramName)
        {
            // Carries both a message and the parameter name.
            return new ArgumentException(message, paramName);
        }

        internal static Exception ArgumentArrayEmpty(string paramName)
        {
            return new ArgumentException(paramName);
        }

        internal static Exception ArgumentMustBeOfType(string argument, Type type)
        {
            // The message is formatted with the current culture and names the argument and the
            // expected type by its full name.
            return new ArgumentException(string.Format(CultureInfo.CurrentCulture, Rs.ExArgumentMustBeOfType, argument, type.FullName));
        }

        /// <summary>
        /// Returns InvalidOperationException with the read-only item message from resources.
        /// </summary>
        internal static Exception OperationOnReadOnlyItem()
        {
            return new InvalidOperationException(Rs.ExCommonOperationOnReadOnlyItem);
        }

        /// <summary>
        /// The factory name fills the placeholder in the resource message.
        /// </summary>
        internal static Exception AzureServiceBusConsumerDoesNotExist(string factoryName)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExAzureServiceBusConsumerDoesNotExist, new object[] { factoryName }));
        }

        /// <summary>
        /// Like the next three helpers, it returns InvalidOperationException with a fixed resource
        /// message and takes no arguments.
        /// </summary>
        internal static Exception WorkflowDefinitionServiceRequired()
        {
            return new InvalidOperationException(Rs.ExWorkflowDefinitionServiceRequired);
        }

        internal static Exception SystemDataManagerRequired()
        {
            return new InvalidOperationException(Rs.ExSystemDataManagerRequired);
        }

        internal static Exception AzureServiceBusConsumerDataTableRequired()
        {
            return new InvalidOperationException(Rs.ExAzureServiceBusConsumerDataTableRequired);
        }

        internal static Exception AzureServiceBusClientDoesNotBelongToAzureServiceBusConsumerFactory()
        {
            return new InvalidOperationException(Rs.ExAzureServiceBusClientDoesNotBelongToAzureServiceBusConsumerFactory);
        }

        /// <summary>
        /// Thrown by the provider when no consumer definition exists for the requested factory
        /// name; the name goes into the message.
        /// </summary>
        internal static Exception AzureServiceBusClientDoesNotExist(string factoryName)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExAzureServiceBusClientDoesNotExist, new object[] { factoryName }));
        }
    }
}
