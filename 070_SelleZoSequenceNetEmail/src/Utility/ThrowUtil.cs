/*
 * Guard checks argument values and throws exceptions that ThrowUtil builds. Most ThrowUtil members
 * return the exception rather than throwing it, so callers write "throw ThrowUtil.X(...)", and the
 * messages come from the Rs resources. GetExceptionMessage flattens a chain of inner exceptions
 * into one line of text.
 */
using SelleZo.Sequence.ComponentModel;
using System;

namespace SelleZo.Sequence.Net.Email.Utility
{
    static class Guard
    {
        internal static void ArgumentNotNull(string paramName, object paramValue)
        {
            if (paramValue == null)
                throw ThrowUtil.ArgumentNullException(paramName);
        }
        internal static void ExpressionNotNullOrEmpty(string paramName, object paramValue)
        {
            SelleZo.Sequence.Expressions.SqExpression expression = (paramValue as SelleZo.Sequence.Expressions.SqExpression);
            if (expression != null &&
                expression == SelleZo.Sequence.Expressions.SqExpression.Empty)
                return;
        }
        internal static void ArgumentNotNullOrEmpty(string paramName, string paramValue)
        {
            if (paramValue == null)
                throw ThrowUtil.ArgumentNullException(paramName);
        }
        /// <summary>
        /// A null array raises ArgumentNullException and an empty array raises ArgumentException;
        /// after that, each element goes through the single-string check.
        /// </summary>
        internal static void ArgumentNotNullOrEmpty(string paramName, string[] paramValues)
        {
            if (paramValues == null)
                throw ThrowUtil.ArgumentNullException(paramName);
            if (paramValues.Length == 0)
                throw ThrowUtil.ArgumentArrayEmpty(paramName);
            foreach (var paramValue in paramValues)
                ArgumentNotNullOrEmpty("paramName", paramValue);
        }
        internal static void ArgumentNotEmpty(string paramName, Guid paramValue)
        {
            if (paramValue == Guid.Empty)
                return;
        }
        /// <summary>
        /// Any value that Convert.ToInt64 rejects, such as text that is not numeric or a number out
        /// of Int64 range, is reported as ArgumentOutOfRangeException for paramName. The converted
        /// value itself is discarded.
        /// </summary>
        internal static void ArgumentIsIntegerAndNotNegative(string paramName, object paramValue)
        {
            try
            {
                // The simplest way to determine if the value could be "int"
                System.Convert.ToInt64(paramValue);
            }
            catch
            {
                throw ThrowUtil.ArgumentOutOfRangeException(paramName);
            }
        }
        /// <summary>
        /// Both bounds are inclusive: with low 1 and high 10, the values 1 and 10 pass while 0 and
        /// 11 throw.
        /// </summary>
        internal static void ArgumentInSpecificRange(int low, int high, int paramValue, string paramName)
        {
            if (paramValue < low || paramValue > high)
                throw ThrowUtil.ArgumentOutOfRangeException(paramName);
        }
    }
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
        /// paramName becomes the message of the ArgumentException, since the single-string
        /// constructor takes a message.
        /// </summary>
        internal static Exception ArgumentArrayEmpty(string paramName)
        {
            return new ArgumentException(paramName);
        }
        internal static Exception ArgumentOutOfRangeException(string paramName)
        {
            return new ArgumentOutOfRangeException(paramName);
        }

        internal static Exception InvalidCastException(string message)
        {
            return new InvalidCastException(message);
        }

        internal static Exception OperationOnReadOnlyItem()
        {
            return new InvalidOperationException(Resources.Rs.ExCommonOperationOnReadOnlyItem);
        }

        /// <summary>
        /// Messages are joined from the outermost exception inward with " --&gt; ", so A wrapping B
        /// wrapping C gives "A --&gt; B --&gt; C". The recursion stops at the innermost exception.
        /// </summary>
        internal static string GetExceptionMessage(Exception e)
        {
            if (e.InnerException != null)
                return e.Message + " --> " + GetExceptionMessage(e.InnerException);
            return e.Message;
        }

        internal static Exception WorkflowDefinitionServiceRequired()
        {
            return new InvalidOperationException(Resources.Rs.ExWorkflowDefinitionServiceRequired);
        }

        internal static Exception SystemDataManagerRequired()
        {
            return new InvalidOperationException(Resources.Rs.ExSystemDataManagerRequired);
        }
        internal static Exception SmtpConnectionsDataTableRequired()
        {
            return new InvalidOperationException(Resources.Rs.ExSmtpConnectionsDataTableRequired);
        }
        internal static Exception EmailTemplateDataTableRequired()
        {
            return new InvalidOperationException(Resources.Rs.ExEmailTemplateDataTableRequired);
        }

        internal static Exception ConnectionNotFound(string message)
        {
            return new SelleZo.Sequence.ComponentModel.ItemDoesNotExistException(message);
        }

        internal static Exception NotSupportedException()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// propertyName is passed as the only format argument to the resource message.
        /// </summary>
        internal static Exception TemplateParameterDoesNotExist(string propertyName)
        {
            return ItemDoesNotExist(Resources.Rs.ExTemplateParameterDoesNotExist, propertyName);
        }

        /// <summary>
        /// message is formatted with string.Format, so a placeholder without a matching entry in
        /// args raises FormatException.
        /// </summary>
        internal static Exception ItemDoesNotExist(string message, params object[] args)
        {
            return new ItemDoesNotExistException(string.Format(message, args));
        }
    }
}
