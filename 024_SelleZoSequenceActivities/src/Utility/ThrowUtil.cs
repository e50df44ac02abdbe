namespace SelleZo.Sequence.Activities.Utility
{
    using System;

    using SelleZo.Sequence.Activities.Utility;

    /// <summary>
    /// Provides helper methods for creating exceptions in response to different runtime conditions.
    /// </summary>
    internal static class ThrowUtil
    {
        #region System

        /// <summary>
        /// Creates an <see cref="System.NotSupportedException"/> that conveys that some
        /// SDK functionality is not supported or is invalid in the current execution context.
        /// </summary>
        /// <returns>An exception to be thrown in response to an unsupported SDK invocation.</returns>
        internal static Exception NotSupportedException()
        {
            return new NotSupportedException();
        }

        /// <summary>
        /// Creates an <see cref="System.NotSupportedException"/> that conveys that some
        /// SDK functionality is not supported or is invalid in the current execution context.
        /// </summary>
        /// <param name="message">The message commenting on the reason why the operation is not supported.</param>
        /// <returns>An exception to be thrown in response to an unsupported SDK invocation.</returns>
        internal static Exception NotSupportedException(string message)
        {
            return new NotSupportedException(message);
        }

        #endregion

        #region Property

        /// <summary>
        /// Constructs an exception that conveys that a property has been set and cannot be set again.
        /// </summary>
        /// <param name="message">A message about the already set property.</param>
        internal static Exception PropertyAlreadySetException(string message)
        {
            return new Exception(message);
        }

        /// <summary>
        /// Constructs an exception that conveys that a property value is invalid with a message.
        /// </summary>
        /// <param name="message">A message about the exception.</param>
        internal static Exception PropertyCannotBeSetException(string message)
        {
            return new Exception(message);
        }


        /// <summary>
        /// Constructs an exception that conveys an argument is not valid.
        /// </summary>
        /// <param name="message">A message about the exception.</param>
        internal static Exception ArgumentNullException(string message)
        {
            return new Exception(message);
        }

        /// <summary>
        /// Constructs an exception that conveys an argument is not valid.
        /// </summary>
        /// <param name="message">A message about the exception.</param>
        /// <param name="paramName">Name of the property with the wrong value</param>
        internal static Exception ArgumentException(string message, string paramName)
        {
            return new ArgumentException(message, paramName);
        }

        #endregion

        #region Activity

        /// <summary>
        /// The activity argument is not used in the message; every overload here returns an
        /// exception for the caller to throw rather than throwing it.
        /// </summary>
        internal static Exception OperationalActivityExpected(Activity activity)
        {
            return new Exception(Rs.ExOperationalActivityExpected);
        }

        internal static Exception SourceActivityInstanceRequired()
        {
            return new Exception(Rs.ExSourceActivityInstanceRequired);
        }

        #endregion

        #region SubflowActivity

        internal static Exception SubflowActivityTargetActivityTypeNotSupported(Activity activity)
        {
            return new Exception(Rs.ExSubflowActivityTargetActivityTypeNotSupported);
        }

        internal static Exception SubflowActivityCantSetIsOneWayWhenBlocking(Activity activity)
        {
            return new ArgumentException(Rs.ExSubflowActivityCantSetIsOneWayWhenBlocking);
        }

        #endregion

        #region Instance

        /// <summary>
        /// Wraps the localized message in a NotSupportedException, with the property name inserted
        /// by RsUtil.Format, so long names are truncated to 1024 characters.
        /// </summary>
        internal static Exception CannotModifyPropertyValue(string propertyName)
        {
            return ThrowUtil.NotSupportedException(RsUtil.Format(Rs.ExCannotModifyPropertyValue, propertyName));
        }

        internal static Exception InvalidSubflowActivityInstance(ActivityInstance expectedInstance, ActivityInstance currentInstance)
        {
            return new Exception(Rs.ExInvalidSubflowActivityInstance);
        }

        #endregion

        /// <summary>
        /// Uses the full type name and the current culture, not the resource culture, because
        /// string.Format is called directly.
        /// </summary>
        internal static Exception ArgumentMustBeOfType(string argument, Type type)
        {
            return new ArgumentException(string.Format(Rs.ExArgumentMustBeOfType, argument, type.FullName));
        }

        #region Form Activity

        internal static Exception FormActivityDataCannotBeUpdatedDirectly()
        {
            return new InvalidOperationException(Rs.ExFormActivityDataCannotBeUpdatedDirectly);
        }

        /// <summary>
        /// The key field names are not included in the message.
        /// </summary>
        internal static Exception FormActivityDataSourceUnableToCreateNewDataKey(string[] keyFields)
        {
            return new InvalidOperationException(Rs.ExFormActivityDataSourceUnableToCreateNewDataKey);
        }

        #endregion

        #region Task Activity

        internal static Exception TaskActivityExecuteRequiredTaskInstance()
        {
            return new InvalidOperationException(Rs.ExTaskActivityExecuteRequiredTaskInstance);
        }

        #endregion

        /// <summary>
        /// Only the short type name goes into the message, unlike ArgumentMustBeOfType, which uses
        /// the full name.
        /// </summary>
        internal static Exception ActivityInputDataMustBeOfType(Type type)
        {
            return new InvalidOperationException(string.Format(Rs.ExActivityInputDataMustBeOfType, type.Name));
        }

        #region DatabaseListenerActivity

        internal static Exception DatabaseListenerActivityKeyFieldValueRequired()
        {
            return new InvalidOperationException(Rs.ExDatabaseListenerActivityKeyFieldValueRequired);
        }

        #endregion

        #region WorkflowInstance

        /// <summary>
        /// The same message covers both a missing instance and one the caller may not see, so the
        /// two cases are not told apart.
        /// </summary>
        internal static Exception WorkflowInstanceDoesNotExistOrAccessDenied(long workflowInstanceId)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExWorkflowInstanceDoesNotExistOrAccessDenied, workflowInstanceId));
        }

        #endregion

        #region ActivityInstance

        internal static Exception ActivityInstanceDoesNotExistOrAccessDenied(long activityInstanceId)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExActivityInstanceDoesNotExistOrAccessDenied, activityInstanceId));
        }

        #endregion

        #region WorkflowSpace

        internal static Exception WorkflowSpaceDoesNotExist(Guid workflowSpaceId)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExWorkflowSpaceDoesNotExist, workflowSpaceId));
        }

        internal static Exception WorkflowSpaceDoesNotExist(string workflowSpaceName)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExWorkflowSpaceDoesNotExist, workflowSpaceName));
        }

        #endregion

        #region ActiveWorkflow

        internal static Exception WorkflowSpaceDoesNotContainActiveWorkflow(string workflowSpaceName)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExWorkflowSpaceDoesNotContainActiveWorkflow, workflowSpaceName));
        }

        #endregion

        #region Workflow

        internal static Exception WorkflowDoesNotExist(Guid workflowId)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExWorkflowDoesNotExist, workflowId));
        }

        internal static Exception WorkflowDoesNotExist(string workflowName)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExWorkflowDoesNotExist, workflowName));
        }

        /// <summary>
        /// Picks the message by the kind of reference. A null reference or an empty target id is
        /// reported first, with Guid.Empty standing in when the reference itself is null.
        /// </summary>
        internal static Exception SubWorkflowDoesNotExist(WorkflowReference workflowReference)
        {
            if ((workflowReference == null) || (workflowReference.ToId == Guid.Empty))
            {
                return new InvalidOperationException(RsUtil.Format(Rs.ExSubWorkflowReferenceCanNotBeNull, workflowReference == null ? Guid.Empty : workflowReference.ToId));
            }

            // An active workflow reference points at a workflow space, so the message covers both
            // a missing space and a space with no active workflow.
            if (workflowReference is ActiveWorkflowReference)
            {
                return new InvalidOperationException(RsUtil.Format(Rs.ExWorkflowSpaceDoesNotExistOrDoesNotContainActiveWorkflow, workflowReference.ToId));
            }

            // Any other reference is treated as a direct workflow id.
            return new InvalidOperationException(RsUtil.Format(Rs.ExWorkflowDoesNotExist, workflowReference.ToId));
        }

        #endregion

        #region Activity

        internal static Exception ActivityDoesNotExist(Guid activityId)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExActivityDoesNotExist, activityId));
        }

        internal static Exception ActivityDoesNotExist(string activityName)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExActivityDoesNotExist, activityName));
        }

        #endregion

        #region Link

        internal static Exception LinkDoesNotExist(Guid linkId)
        {
            return new InvalidOperationException(RsUtil.Format(Rs.ExLinkDoesNotExist, linkId));
        }

        #endregion

        #region Listener Activity

        internal static Exception ListenerActivityMoreThenOneInstanceToExecute()
        {
            return new InvalidOperationException(Rs.ExListenerActivityMoreThenOneInstanceToExecute);
        }

        /// <summary>
        /// The service type and method are not used in the message.
        /// </summary>
        internal static Exception ListenerActivityNoInstanceToExecute(Type serviceType, string method)
        {
            return new InvalidOperationException(Rs.ExListenerActivityNoInstanceToExecute);
        }

        internal static Exception ListenerActivityInvalidMetadataHeaderValue()
        {
            return new InvalidOperationException(Rs.ExListenerActivityInvalidMetadataHeaderValue);
        }

        #endregion

        #region Web Service

        internal static Exception WebServiceUnableToResolveInputActivity()
        {
            return new InvalidOperationException(Rs.ExWebServiceUnableToResolveInputActivity);
        }

        /// <summary>
        /// Formatted with the current culture, not the resource culture.
        /// </summary>
        internal static Exception WebServiceInputActivityNotProcessed(string activityName)
        {
            return new InvalidOperationException(string.Format(Rs.ExWebServiceInputActivityNotProcessed, activityName));
        }

        #endregion
    }
}
