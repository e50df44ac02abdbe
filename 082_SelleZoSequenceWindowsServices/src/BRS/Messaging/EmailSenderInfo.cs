/*
 * Bundles two per-workflow lookups: sender email addresses and custom message types. Both are
 * created in the constructor and exposed through getters only, so neither is ever null.
 */
using System;
using System.Collections.Concurrent;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    public class EmailSenderInfo
    {
        private PredefinedSenderEmails predefinedSenderEmails;
        private MessageTypeInfo messageTypes;

        public EmailSenderInfo()
        {
            this.predefinedSenderEmails = new PredefinedSenderEmails();
            this.messageTypes = new MessageTypeInfo();
        }

        /// <summary>
        /// Forwards to PredefinedSenderEmails, so it uses the same fallback to the Guid.Empty entry
        /// and then to an empty string.
        /// </summary>
        [Obsolete("Use PredefinedSenderEmails property.")]
        public string this[Guid workflowId]
        {
            get { return this.predefinedSenderEmails[workflowId]; }
            set { this.predefinedSenderEmails[workflowId] = value; }
        }

        public PredefinedSenderEmails PredefinedSenderEmails
        {
            get { return this.predefinedSenderEmails; }
        }

        public MessageTypeInfo MessageTypes
        {
            get { return this.messageTypes; }
        }
    }
}
