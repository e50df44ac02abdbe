/*
 * Factory methods that build and return the exceptions used across the connector, without throwing
 * them, so a caller writes throw ThrowUtil.Something(...). Messages come either from the caller or
 * from Rs resource properties. Parameterised messages are filled in through RsUtil.Format and its
 * length cap.
 */
using System;

namespace SelleZo.Sequence.SAPConnector.Utility
{
    /// <summary>
    /// The class provides predefined exceptions to reuse across the code.
    /// </summary>
    static class ThrowUtil
    {
        #region Call Exceptions

        internal static Exception ArgumentException(string message, string paramName)
        {
            return new ArgumentException(message, paramName);
        }

        internal static Exception ArgumentNullException(string paramName)
        {
            return new ArgumentNullException(paramName);
        }

        /// <summary>
        /// The message comes first here, while the ArgumentNullException constructor takes the
        /// parameter name first, so the two are swapped on the way through.
        /// </summary>
        internal static Exception ArgumentNullException(string message, string paramName)
        {
            return new ArgumentNullException(paramName, message);
        }

        /// <summary>
        /// The one-argument ArgumentException constructor takes a message, so the parameter name
        /// ends up as the message text and ParamName stays unset.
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
        /// The single-string ArgumentOutOfRangeException constructor treats its argument as the
        /// parameter name, and the string is passed there.
        /// </summary>
        internal static Exception ArgumentOutOfRangeException(string message)
        {
            return new ArgumentOutOfRangeException(message);
        }

        /// <summary>
        /// The type's full name, namespace included, fills the placeholder of the Rs message.
        /// </summary>
        internal static Exception ArgumentMustBeOfType(Type type)
        {
            return new ArgumentException(
                RsUtil.Format(Rs.ExArgumentMustBeOfType, type.FullName));
        }

        internal static Exception NotSupportedException()
        {
            return new NotSupportedException();
        }

        internal static Exception NotSupportedException(string message)
        {
            return new NotSupportedException(message);
        }

        /// <summary>
        /// Goes through the local NotSupportedException factory, so the result is a
        /// NotSupportedException carrying the formatted Rs message.
        /// </summary>
        internal static Exception CannotModifyPropertyValue(string propertyName)
        {
            return NotSupportedException(
                RsUtil.Format(Rs.ExCannotModifyPropertyValue, propertyName));
        }

        internal static Exception IndexOutOfRangeException(string message)
        {
            return new IndexOutOfRangeException(message);
        }

        internal static Exception InvalidCastException(string message)
        {
            return new InvalidCastException(message);
        }

        internal static Exception OperationOnReadOnlyItem()
        {
            return new InvalidOperationException(Rs.ExCommonOperationOnReadOnlyItem);
        }

        internal static Exception WorkflowDefinitionServiceRequired()
        {
            return new InvalidOperationException(Rs.ExWorkflowDefinitionServiceRequired);
        }

        internal static Exception SystemDataManagerRequired()
        {
            return new InvalidOperationException(Rs.ExSystemDataManagerRequired);
        }

        /// <summary>
        /// Unlike the other factories here, this one returns a base Exception, with the provider
        /// and factory names formatted into the Rs message.
        /// </summary>
        internal static Exception SAPConsumerDoesNotExist(string providerName, string factoryName)
        {
            return new Exception(RsUtil.Format(Rs.ExSAPConsumerDoesNotExist, providerName, factoryName));
        }

        internal static Exception DynamicProxyRuntimeServiceRequired()
        {
            return new InvalidOperationException(Rs.ExDynamicProxyRuntimeServiceRequired);
        }

        internal static Exception UnableToReuseSAPContext()
        {
            return new InvalidOperationException(Rs.ExUnableToReuseSAPContext);
        }

        #endregion
    }
}
