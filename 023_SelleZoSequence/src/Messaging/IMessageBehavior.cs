/*
 * Hooks for a message's recipients and setup: OnCalculateRecipients produces recipients for a
 * Message, OnBeforeRecipientsAdded takes a recipient sequence and returns a possibly different
 * one, and ApplyBehavior acts on the message itself.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	public interface IMessageBehavior
	{
		IEnumerable<RecipientCreationResult> OnBeforeRecipientsAdded(IServiceProviderEx provider, IEnumerable<RecipientCreationResult> recipients);

		IEnumerable<RecipientCreationResult> OnCalculateRecipients(IServiceProviderEx provider, Message message);
		
		void ApplyBehavior(Message message);
	}
}
