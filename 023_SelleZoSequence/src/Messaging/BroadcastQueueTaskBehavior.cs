namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// Defines queue behavior that is broadcasted.
    /// </summary>
    public class BroadcastQueueTaskBehavior : ITaskBehavior
    {
        /// <summary>
        /// Gets a value indicating whether the current <see cref="ITaskBehavior" /> is a resource queue behavior.
        /// </summary>
        bool ITaskBehavior.IsQueue
        {
            get { return true; }
        }

        /// <summary>
        /// Applies the task's behavior to the task.
        /// </summary>
        /// <param name="task">The task on which this behavior is applied.</param>
        void ITaskBehavior.ApplyBehavior(Task task)
        {
            // Broadcast queue tasks never pop up, whatever the task definition asked for.
            if(task.Popup)
            {
                task.Popup = false;
            }
        }

        /// <summary>
        /// Called when recipients of the message are determined.
        /// </summary>
        /// <param name="provider">
        /// Provides service objects that can be used to retrieve information about the current
        /// state of the system.
        /// </param>
        /// <param name="recipients">
        /// The recipients resulting from evaluating the created recipients from the
        /// perspective of the message this <see cref="ITaskBehavior" /> is being
        /// evaluated.
        /// </param>
        /// <param name="behaviorTypeId">
        /// The behavior type id.
        /// </param>
        /// <param name="isReturn">
        /// The isReturn.
        /// </param>
        /// <returns>
        /// The recipients, each marked with the given behavior type id.
        /// </returns>
        IEnumerable<RecipientCreationResult> ITaskBehavior.OnBeforeRecipientsAdded(IServiceProviderEx provider, IEnumerable<RecipientCreationResult> recipients, Guid behaviorTypeId, bool isReturn)
        {
            // The recipients are changed in place and the same sequence is returned, so a lazily
            // built sequence would be enumerated twice and lose the marks.
            foreach (var recipient in recipients)
            {
                recipient.MessageBehaviorType = behaviorTypeId;
            }

            // Returning the input keeps the recipient set unchanged except for the behavior type
            // id.
            return recipients;
        }

        /// <summary>
        /// Executed when the message recipients are calculated.
        /// </summary>
        /// <param name="provider">
        /// Provides service objects that can be used to retrieve information about the
        /// current state of the system.
        /// </param>
        /// <param name="task">
        /// The task for which the recipients are being calculated.
        /// </param>
        /// <returns>
        /// Always null to indicated no changes.
        /// </returns>
        IEnumerable<RecipientCreationResult> ITaskBehavior.OnCalculateRecipients(IServiceProviderEx provider, Task task)
        {
            // NA.
            return null;
        }
    }
}
