/*
 * Builds the exceptions that the expression and activity code throws, without throwing them
 * itself: InvalidOperationException for state errors, InvalidCastException for failed conversions
 * and ArgumentException for unknown names. Most messages come from Rs resource texts, and some
 * pass placeholder values by position through Fill, so each argument order must match its resource
 * text.
 */
using System;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// The exceptions of the expression and activity classes.
    /// </summary>
    internal static partial class ThrowUtil
    {
        /// <summary>
        /// The caller's message is used exactly as given, with no resource text.
        /// </summary>
        internal static Exception ContextIsNotAttached(string message)
        {
            return new InvalidOperationException(message);
        }

        internal static Exception GotoActivityTargetValueCannotBeNull()
        {
            return new InvalidOperationException(Rs.ExGotoActivityTargetValueCannotBeNull);
        }

        internal static Exception ActivityMustImplementInterface(Activity activity, Type interfaceType)
        {
            // The activity's Workflow can be null; the conditional below then passes null for the
            // workflow id instead of dereferencing it, and the object cast gives both branches a
            // common type.
            Workflow workflow = activity.Workflow;
            return new InvalidOperationException(Fill(Rs.ExActivityMustImplementInterface, new object[]
            {
                activity.Id, workflow != null ? (object)workflow.Id : null, interfaceType
            }));
        }

        internal static Exception CannotEditMessageWhileUseTemplateIsTrue()
        {
            return new InvalidOperationException(Rs.ExCannotEditMessageWhileUseTemplateIsTrue);
        }

        /// <summary>
        /// The property name is not known here, so its placeholder reads empty.
        /// </summary>
        internal static Exception CannotConvertType(object value, Type targetType)
        {
            return new InvalidCastException(Fill(Rs.ExCannotConvertType, new object[]
            {
                null, targetType, value != null ? value.GetType() : null
            }));
        }

        internal static Exception TableColumnDoesNotExist(string columnName)
        {
            // The text's second placeholder is given null, because callers supply only the column
            // name.
            return new ArgumentException(Fill(Rs.ExTableColumnDoesNotExist, new object[] { columnName, null }));
        }

        internal static Exception DynamicMethodParameterDoesNotExist(string parameterName)
        {
            return new ArgumentException(Fill(Rs.ExDynamicMethodParameterDoesNotExist, new object[] { parameterName }));
        }

        /// <summary>
        /// Only the field name is known to the callers; the form and workflow placeholders read empty.
        /// </summary>
        internal static Exception FormFieldDoesNotExist(string fieldName)
        {
            return new ArgumentException(Fill(Rs.ExFormFieldDoesNotExist, new object[] { null, null, null, fieldName }));
        }
    }
}
