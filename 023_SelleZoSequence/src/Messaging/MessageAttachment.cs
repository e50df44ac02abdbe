/*
 * Abstract source of message attachments. Subclasses build attachment infos for a workflow and
 * activity instance, with an overload that also receives a message instance.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// A source of files attached to the messages sent.
    /// </summary>
    [Serializable]
    public abstract class MessageAttachment : WorkflowElement
    {
        protected internal abstract IEnumerable<IMessageAttachmentInfo> CreateAttachments(WorkflowInstance workflowInstance, ActivityInstance activityInstance);

        protected internal abstract IEnumerable<IMessageAttachmentInfo> CreateAttachments(WorkflowInstance workflowInstance, ActivityInstance activityInstance, MessageInstance messageInstance);
    }
}
