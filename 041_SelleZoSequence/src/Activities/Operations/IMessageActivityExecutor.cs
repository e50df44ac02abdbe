/*
 * Declares the message operations an activity executor offers: creating a message, then sending,
 * recalling or reassigning it among recipients, each group paired with a Can check.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities.Operations
{
    public interface IMessageActivityExecutor
    {
        Message CreateMessage();

        bool CanSendMessage();
        void SendMessage(IEnumerable<Recipient> recipients);
        void SendMessage(Message message);

        bool CanRecallMessage();
        void RecallMessage(IEnumerable<Recipient> recipients);

        bool CanReassignMessage();
        void ReassignMessage(IEnumerable<Recipient> fromRecipients, IEnumerable<Recipient> toRecipients);
        void ReassignMessage(IEnumerable<Recipient> fromRecipients, Message message);
    }
}
