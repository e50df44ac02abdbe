/*
 * Holds three run-time permission flags for a message: send, recall and reassign. Each is stored
 * in the element's property store under its own name.
 */
using System;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// What users may do with a message at run time.
    /// </summary>
    [Serializable]
    public sealed class MessageDynamicSettings : WorkflowElement
    {
        public bool AllowSend
        {
            get { return Get<bool>("AllowSend"); }
            set { Set("AllowSend", value); }
        }

        public bool AllowRecall
        {
            get { return Get<bool>("AllowRecall"); }
            set { Set("AllowRecall", value); }
        }

        public bool AllowReassign
        {
            get { return Get<bool>("AllowReassign"); }
            set { Set("AllowReassign", value); }
        }
    }
}
