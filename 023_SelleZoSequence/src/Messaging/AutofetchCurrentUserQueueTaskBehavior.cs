/*
 * Treats a task as a queue. Popups are turned off. When recipients are added on a non-return pass,
 * the list narrows to the current user alone, flagged to auto-fetch. Otherwise every recipient is
 * tagged with the behavior type and returned as given. Recipient calculation yields null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Process;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Messaging
{
	public class AutoFetchCurrentUserQueueTaskBehavior : ITaskBehavior
	{
		#region ITaskBehavior Members

		bool ITaskBehavior.IsQueue => true;

		void ITaskBehavior.ApplyBehavior(Task task)
		{
			// For queues, we override the Popup is false
			if (task.Popup) task.Popup = false;
		}

		IEnumerable<RecipientCreationResult> ITaskBehavior.OnBeforeRecipientsAdded(IServiceProviderEx provider, IEnumerable<RecipientCreationResult> recipients, Guid behaviorTypeId, bool isReturn)
		{
			RecipientCreationResult currentUser = null;
			if (!isReturn)
			{
				// Only the first recipient whose user id matches the engine's current user is
				// kept; if none matches, control falls through to the tagging loop.
				currentUser = recipients.FirstOrDefault(r => r.UserId == WorkflowRuntime.Engine.GetCurrentUser().UserId);
				if (currentUser != null)
				{
					currentUser.AutoFetch = true;
					currentUser.MessageBehaviorType = behaviorTypeId;
				}
			}

			if (currentUser != null)
				return new[] { currentUser };

			foreach (var recipient in recipients)
				recipient.MessageBehaviorType = behaviorTypeId;

			return recipients;
		}

		IEnumerable<RecipientCreationResult> ITaskBehavior.OnCalculateRecipients(IServiceProviderEx provider, Task task) => null;

		#endregion
	}
}
