/*
 * Builds, without throwing, the exceptions of the object model, execution and definition code.
 * Each factory passes its template and a params list of arguments to Fill. Fill scans the template
 * with Placeholder and replaces each brace group in turn with the next argument, as rendered by
 * Describe. Arguments therefore bind by their position in the text and never by the name inside
 * the braces. The exception type carries the meaning: ArgumentException for unknown or
 * unregistered items, NotSupportedException for what a store cannot do,
 * UnauthorizedAccessException for denied actions and InvalidOperationException for wrong state.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// The exceptions of the object model, execution and definition classes. Each message is the
    /// resource text with its placeholders filled, in order, by the call's arguments.
    /// </summary>
    internal static partial class ThrowUtil
    {
        /// <summary>
        /// Matches an opening brace, any run of characters other than a closing brace, and the
        /// closing brace. So {0}, {workflowInstanceId} and even {} each count as one placeholder,
        /// while a lone { with no closing } is not matched and stays in the text. The single static
        /// instance is built once and shared by all calls.
        /// </summary>
        private static readonly Regex Placeholder = new Regex(@"\{[^}]*\}");

        /// <summary>
        /// Replaces the placeholders ({0} or {name}) one by one with the arguments; placeholders
        /// without an argument stay as written.
        /// </summary>
        private static string Fill(string template, object[] args)
        {
            // The evaluator lambda captures index and advances it on each substitution, which is
            // how successive matches take successive arguments. Because index is local, every call
            // starts again at the first argument.
            int index = 0;
            // Regex.Replace calls the evaluator for matches from left to right. For example, "{1}
            // before {0}" with args ("a", "b") becomes "a before b", because the numbers are never
            // read. With args ("7"), "Instance '{workflowInstanceId}' owns '{activityInstanceId}'"
            // becomes "Instance '7' owns '{activityInstanceId}'". A template without braces comes
            // back unchanged whatever is passed. args must not be null once a placeholder matches,
            // since its Length is read.
            return Placeholder.Replace(template, m => index < args.Length ? Describe(args[index++]) : m.Value);
        }

        private static string Describe(object value)
        {
            // A null argument still uses up its placeholder, which becomes empty: "id '{x}'" with
            // (null) gives "id ''".
            if (value == null)
            {
                return string.Empty;
            }

            // Types are written as their FullName instead of going through Convert.ToString.
            Type type = value as Type;
            if (type != null)
            {
                return type.FullName;
            }

            // The invariant culture keeps numbers stable in messages: 1234.5 prints as 1234.5 even
            // where the current culture uses a decimal comma. IFormattable and IConvertible values
            // are formatted through that culture, and any other value falls back to its
            // ToString().
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// NotSupportedException marks an operation that the target store does not offer, so
        /// callers can tell it apart from an instance in the wrong state.
        /// </summary>
        internal static Exception AbortWorkflowInstanceNotSupportedByStore(params object[] args)
        {
            return new NotSupportedException(Fill(Rs.ExAbortWorkflowInstanceNotSupportedByStore, args));
        }

        /// <summary>
        /// Access denials use UnauthorizedAccessException, so callers can separate them from state
        /// errors by the exception type alone.
        /// </summary>
        internal static Exception AbortWorkflowInstanceUnauthorizedAccess(params object[] args)
        {
            return new UnauthorizedAccessException(Fill(Rs.ExAbortWorkflowInstanceUnauthorizedAccess, args));
        }

        /// <summary>
        /// InvalidOperationException is used throughout for an object whose current state forbids
        /// the call.
        /// </summary>
        internal static Exception ActivityDataSourceMustBeOfType(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExActivityDataSourceMustBeOfType, args));
        }

        /// <summary>
        /// ArgumentException is built without a parameter name, so ParamName stays null and only
        /// the filled message shows which item was missing.
        /// </summary>
        internal static Exception ActivityDoesNotExist(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExActivityDoesNotExist, args));
        }

        internal static Exception ActivityDoesNotSupportTargetWorkflowInstanceStore(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExActivityDoesNotSupportTargetWorkflowInstanceStore, args));
        }

        internal static Exception ActivityExecutionContextAlreadyAttached(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExActivityExecutionContextAlreadyAttached, args));
        }

        internal static Exception ActivityExecutionContextAlreadyInExecutingState(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExActivityExecutionContextAlreadyInExecutingState, args));
        }

        internal static Exception ActivityExecutionContextNotAttached(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExActivityExecutionContextNotAttached, args));
        }

        internal static Exception ActivityGroupDoesNotExist(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExActivityGroupDoesNotExist, args));
        }

        internal static Exception ActivityInstanceDoesNotExist(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExActivityInstanceDoesNotExist, args));
        }

        internal static Exception ActivityInstanceUnauthorizedAccess(params object[] args)
        {
            return new UnauthorizedAccessException(Fill(Rs.ExActivityInstanceUnauthorizedAccess, args));
        }

        internal static Exception ActivityMustBeOfType(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExActivityMustBeOfType, args));
        }

        internal static Exception ActivityTypeIsNotRegistered(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExActivityTypeIsNotRegistered, args));
        }

        internal static Exception BusinessCalendarDataTableRequired(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExBusinessCalendarDataTableRequired, args));
        }

        /// <summary>
        /// The five master-instance factories differ only in their template. Each refuses the start
        /// because of the state of the master instance.
        /// </summary>
        internal static Exception CannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsAborted(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExCannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsAborted, args));
        }

        internal static Exception CannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsCompleted(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExCannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsCompleted, args));
        }

        internal static Exception CannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsDeleted(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExCannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsDeleted, args));
        }

        internal static Exception CannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsNotMasterWorkflowInstance(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExCannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsNotMasterWorkflowInstance, args));
        }

        internal static Exception CannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsNotPersisted(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExCannotStartWorkflowWithAssociatedMasterWorkflowInstanceWhenMasterWorkflowInstanceIsNotPersisted, args));
        }

        internal static Exception DeleteWorkflowInstanceNotSupportedByStore(params object[] args)
        {
            return new NotSupportedException(Fill(Rs.ExDeleteWorkflowInstanceNotSupportedByStore, args));
        }

        internal static Exception DeleteWorkflowInstanceUnauthorizedAccess(params object[] args)
        {
            return new UnauthorizedAccessException(Fill(Rs.ExDeleteWorkflowInstanceUnauthorizedAccess, args));
        }

        /// <summary>
        /// The template is a literal without braces, so the message is always exactly this
        /// sentence, whatever arguments are passed.
        /// </summary>
        internal static Exception DuplicateDayInCalendar(params object[] args)
        {
            return new InvalidOperationException(Fill("The calendar defines the same day more than once.", args));
        }

        internal static Exception FormFieldTypeIsNotRegistered(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExFormFieldTypeIsNotRegistered, args));
        }

        /// <summary>
        /// Together with the next factory, this splits the synchronization scope rules in two:
        /// scopes close innermost first, and each closes on the thread that created it.
        /// </summary>
        internal static Exception InterleavedWorkflowInstanceSynchronizationContextScopes(params object[] args)
        {
            return new InvalidOperationException(Fill("Workflow instance synchronization scopes must be disposed in the reverse order of their creation.", args));
        }

        internal static Exception InvalidWorkflowInstanceSynchronizationContextScopeThread(params object[] args)
        {
            return new InvalidOperationException(Fill("A workflow instance synchronization scope must be disposed on the thread that created it.", args));
        }

        /// <summary>
        /// The text has no placeholder, so the key of the missing item cannot appear in the
        /// message.
        /// </summary>
        internal static Exception ItemDoesNotExist(params object[] args)
        {
            return new ArgumentException(Fill("The item does not exist.", args));
        }

        internal static Exception MessageDoesNotSupportTargetWorkflowInstanceStore(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExMessageDoesNotSupportTargetWorkflowInstanceStore, args));
        }

        internal static Exception NotSupportedException(params object[] args)
        {
            return new NotSupportedException(Fill("The operation is not supported.", args));
        }

        /// <summary>
        /// The single named placeholder takes the first argument, so the instance id has to be
        /// passed first; any later arguments are ignored.
        /// </summary>
        internal static Exception OperationOnAbortedWorkflowInstance(params object[] args)
        {
            return new InvalidOperationException(Fill("The operation cannot be completed because the workflow instance '{workflowInstanceId}' is aborted.", args));
        }

        internal static Exception OperationOnCompletedWorkflowInstance(params object[] args)
        {
            return new InvalidOperationException(Fill("The operation cannot be completed because the workflow instance '{workflowInstanceId}' is completed.", args));
        }

        /// <summary>
        /// The same rule applies to activity instances: the first argument appears in quotes as the
        /// activity instance id.
        /// </summary>
        internal static Exception OperationOnDeletedActivityInstance(params object[] args)
        {
            return new InvalidOperationException(Fill("The operation cannot be completed because the activity instance '{activityInstanceId}' is deleted.", args));
        }

        internal static Exception OperationOnDeletedWorkflowInstance(params object[] args)
        {
            return new InvalidOperationException(Fill("The operation cannot be completed because the workflow instance '{workflowInstanceId}' is deleted.", args));
        }

        internal static Exception OperationOnWorkflowElementCollectionRequiredOwner(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExOperationOnWorkflowElementCollectionRequiredOwner, args));
        }

        internal static Exception PropertyNotMapped(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExPropertyNotMapped, args));
        }

        internal static Exception RollbackWorkflowInstanceNotSupportedByStore(params object[] args)
        {
            return new NotSupportedException(Fill(Rs.ExRollbackWorkflowInstanceNotSupportedByStore, args));
        }

        internal static Exception RollbackWorkflowInstanceUnauthorizedAccess(params object[] args)
        {
            return new UnauthorizedAccessException(Fill(Rs.ExRollbackWorkflowInstanceUnauthorizedAccess, args));
        }

        internal static Exception SolutionTypeIsNotRegistered(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExSolutionTypeIsNotRegistered, args));
        }

        internal static Exception StartWorkflowUnauthorizedAccess(params object[] args)
        {
            return new UnauthorizedAccessException(Fill(Rs.ExStartWorkflowUnauthorizedAccess, args));
        }

        internal static Exception SystemDataManagerRequired(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExSystemDataManagerRequired, args));
        }

        internal static Exception WorkflowDefinitionServiceRequired(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExWorkflowDefinitionServiceRequired, args));
        }

        internal static Exception WorkflowDoesNotExist(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExWorkflowDoesNotExist, args));
        }

        internal static Exception WorkflowElementExtensionDoesNotExist(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExWorkflowElementExtensionDoesNotExist, args));
        }

        internal static Exception WorkflowElementExtensionInvalidMetadata(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExWorkflowElementExtensionInvalidMetadata, args));
        }

        internal static Exception WorkflowElementExtensionWorkflowContextRequired(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExWorkflowElementExtensionWorkflowContextRequired, args));
        }

        internal static Exception WorkflowInstanceAlreadyExecuting(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExWorkflowInstanceAlreadyExecuting, args));
        }

        internal static Exception WorkflowInstanceAlreadyStarted(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExWorkflowInstanceAlreadyStarted, args));
        }

        /// <summary>
        /// Order matters here. The workflow instance id must come first and the activity instance
        /// id second, because binding follows position in the text; passed in reverse, the two ids
        /// simply trade places in the message.
        /// </summary>
        internal static Exception WorkflowInstanceDoesNotBelongToActivityInstance(params object[] args)
        {
            return new InvalidOperationException(Fill("Workflow instance '{workflowInstanceId}' does not own activity instance '{activityInstanceId}'.", args));
        }

        internal static Exception WorkflowInstanceDoesNotExist(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExWorkflowInstanceDoesNotExist, args));
        }

        internal static Exception WorkflowInstanceExecutionOverflow(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExWorkflowInstanceExecutionOverflow, args));
        }

        internal static Exception WorkflowInstanceFailedToAcquireLock(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExWorkflowInstanceFailedToAcquireLock, args));
        }

        internal static Exception WorkflowInstanceStartEventActivityNotFound(params object[] args)
        {
            return new InvalidOperationException(Fill(Rs.ExWorkflowInstanceStartEventActivityNotFound, args));
        }

        /// <summary>
        /// This is the third synchronization scope rule, next to the two above: the context itself
        /// must stay unchanged while a scope is open.
        /// </summary>
        internal static Exception WorkflowInstanceSynchronizationContextModifiedInsideScope(params object[] args)
        {
            return new InvalidOperationException(Fill("The workflow instance synchronization context was changed inside a synchronization scope.", args));
        }

        internal static Exception WorkingDaysAreNotConfiguredException(params object[] args)
        {
            return new InvalidOperationException(Fill("The business calendar has no working days.", args));
        }
    }
}
