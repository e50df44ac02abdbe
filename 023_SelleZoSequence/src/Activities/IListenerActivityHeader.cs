/*
 * Read-only identifiers for a listener activity: workflow space, workflow and activity ids, names
 * and instance ids; the second interface adds a master workflow instance id.
 */
using System;

namespace SelleZo.Sequence.Activities
{
	public interface IListenerActivityHeader
	{
		Guid WorkflowSpaceId { get; }
		string WorkflowSpaceName { get; }
		Guid WorkflowId { get; }
		string WorkflowName { get; }
		long WorkflowInstanceId { get; }
		Guid ActivityId { get; }
		string ActivityName { get; }
		long ActivityInstanceId { get; }
	}

	public interface IListenerActivityHeader2
	{
		long MasterWorkflowInstanceId { get; }
	}
}
