/*
 * Maps workflow ids to sender email addresses. A Guid.Empty entry acts as the default for every
 * workflow that has no entry of its own.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    public sealed class PredefinedSenderEmails
    {
        private Dictionary<Guid, string> predefinedSenderEmails;

        public PredefinedSenderEmails()
        {
            this.predefinedSenderEmails = new Dictionary<Guid, string>();
        }

        public string this[Guid workflowId]
        {
            get
            {
                // The lookup runs in three steps. With entries {A: "a@x", Empty: "d@x"}: id A
                // gives "a@x", id B gives "d@x", and with no Empty entry id B gives "".
                if (predefinedSenderEmails.ContainsKey(workflowId))
                    return predefinedSenderEmails[workflowId];
                if (predefinedSenderEmails.ContainsKey(Guid.Empty))
                    return predefinedSenderEmails[Guid.Empty];

                return string.Empty;
            }
            // Assigning under Guid.Empty sets the default for all workflows without their own
            // entry.
            set { predefinedSenderEmails[workflowId] = value; }
        }
    }
}
