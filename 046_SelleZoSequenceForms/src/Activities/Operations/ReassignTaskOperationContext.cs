/*
 * Packages a request to reassign a task. It holds the activity instance, the recipients the task
 * moves away from, the task itself, whether recipient input data is kept, and a callback. Its
 * explicit interface members expose the callback, and the task as a plain message, to code that
 * handles reassignment through IReassignMessageOperationContext.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Forms.Activities.Operations
{
	public sealed class ReassignTaskOperationContext : ActivityOperationContext, IReassignMessageOperationContext
	{
		internal ReassignTaskOperationContext(IOperationHandler handler, ActivityInstance activityInstance, IEnumerable<Recipient> fromRecipients, Task task, bool keepRecipientInputData, ReassignMessageCallBack reassignCallback) : base(handler, activityInstance)
		{
			// Copies the recipients into a private list, so later changes to the caller's sequence
			// are not seen here; a null sequence makes the List constructor throw.
			this.fromRecipients = new List<Recipient>(fromRecipients).AsReadOnly();
			this.task = task;
			this.keepRecipientInputData = keepRecipientInputData;
			this.reassignCallback = reassignCallback;
		}

		ReassignMessageCallBack reassignCallback;

		ReadOnlyCollection<Recipient> fromRecipients;
		public ReadOnlyCollection<Recipient> FromRecipients
		{
			get { return fromRecipients; }
		}

		Task task;
		public Task Task
		{
			get { return task; }
		}

		bool keepRecipientInputData;
		public bool KeepRecipientInputData
		{
			get { return keepRecipientInputData; }
		}

		ReassignMessageCallBack IReassignMessageOperationContext.ReassignCallback
		{
			get { return reassignCallback; }
		}

		Message IReassignMessageOperationContext.Message
		{
			get { return task; }
		}
	}
}
