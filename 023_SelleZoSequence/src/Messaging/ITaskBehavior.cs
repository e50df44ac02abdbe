/*
 * Task counterpart of the message behavior hooks: it computes recipients for a Task, transforms a
 * recipient sequence given a behavior type id and a return flag, and applies itself to the task.
 * IsQueue reports whether the behavior is a queue.
 */
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	public interface ITaskBehavior
	{
		IEnumerable<RecipientCreationResult> OnBeforeRecipientsAdded(IServiceProviderEx provider, IEnumerable<RecipientCreationResult> recipients, Guid behaviorTypeId, bool isReturn);

		IEnumerable<RecipientCreationResult> OnCalculateRecipients(IServiceProviderEx provider, Task task);

		bool IsQueue { get; }
		
		void ApplyBehavior(Task task);
	}
}
