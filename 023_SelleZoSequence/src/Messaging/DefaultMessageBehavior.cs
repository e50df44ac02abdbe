/*
 * Implements both message and task behavior as a pass-through: it leaves messages and tasks
 * unchanged, returns recipient lists as given, returns null from both recipient calculations, and
 * reports that it is not a queue.
 */
namespace SelleZo.Sequence.Messaging
{
    using System;

    using SelleZo.Sequence.Runtime;

    using System.Collections.Generic;

    /// <summary>
    /// The default message behavior.
    /// </summary>
    public class DefaultMessageBehavior : IMessageBehavior, ITaskBehavior
    {
        void IMessageBehavior.ApplyBehavior(Message message)
        {
            // NA.
        }

        IEnumerable<RecipientCreationResult> IMessageBehavior.OnBeforeRecipientsAdded(IServiceProviderEx provider, IEnumerable<RecipientCreationResult> recipients)
        {
            // Returns the same sequence it received without enumerating it.
            return recipients;
        }

        IEnumerable<RecipientCreationResult> IMessageBehavior.OnCalculateRecipients(IServiceProviderEx provider, Message message)
        {
            return null;
        }

        bool ITaskBehavior.IsQueue
        {
            get 
            { 
                // Reports false, whereas BroadcastQueueTaskBehavior reports true.
                return false; 
            }
        }

        void ITaskBehavior.ApplyBehavior(Task task)
        {
            // NA.
        }

        IEnumerable<RecipientCreationResult> ITaskBehavior.OnBeforeRecipientsAdded(IServiceProviderEx provider, IEnumerable<RecipientCreationResult> recipients, Guid behaviorTypeId, bool isReturn)
        {
            // Ignores behaviorTypeId and isReturn, so recipients keep whatever MessageBehaviorType
            // they already had.
            return recipients;
        }

        IEnumerable<RecipientCreationResult> ITaskBehavior.OnCalculateRecipients(IServiceProviderEx provider, Task task)
        {
            return null;
        }
    }
}
