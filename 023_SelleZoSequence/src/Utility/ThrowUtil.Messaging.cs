using System;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// The exceptions of the messaging and configuration classes.
	/// </summary>
	internal static partial class ThrowUtil
	{
		internal static Exception ArgumentIsNotTimeSpanInMilliseconds()
		{
			return new ArgumentException(Rs.ExArgumentIsNotTimeSpanInMilliseconds);
		}

		internal static Exception MessageInstanceDoesNotBelongToActivityInstance(MessageInstance messageInstance, ActivityInstance activityInstance)
		{
			WorkflowInstance workflowInstance = activityInstance.WorkflowInstance;
			return new InvalidOperationException(Fill(Rs.ExMessageInstanceDoesNotBelongToActivityInstance, new object[]
			{
				messageInstance.Id, null, messageInstance.ActivityInstanceId, null,
				activityInstance.Id, activityInstance.Activity.Id,
				workflowInstance != null ? (object)workflowInstance.Id : null, workflowInstance != null ? (object)workflowInstance.Workflow.Id : null
			}));
		}

		internal static Exception MessageTemplateDataTableRequired()
		{
			return new InvalidOperationException(Rs.ExMessageTemplateDataTableRequired);
		}

		internal static Exception TaskCannotBeFetched()
		{
			return new InvalidOperationException(Rs.ExTaskCannotBeFetched.Replace("'{taskInstanceId}' of task '{taskId}' of workflow instance '{workflowInstanceId}' of workflow '{workflowId}' ", string.Empty));
		}

		internal static Exception TaskCannotBeReturned()
		{
			return new InvalidOperationException(Rs.ExTaskCannotBeReturned.Replace("'{taskInstanceId}' of task '{taskId}' of workflow instance '{workflowInstanceId}' of workflow '{workflowId}' ", string.Empty));
		}

		internal static Exception TaskReminderCannotBeCreatedForCompletedTask()
		{
			return new InvalidOperationException(Rs.ExTaskReminderCannotBeCreatedForCompletedTask);
		}
	}
}
