using SelleZo.Sequence.ComponentModel;
using System;
using System.Collections.Generic;
using Expressions = SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Net.Email
{
    /// <summary>
    /// Provides a email message abstraction that represents any attachment that can be sent with an email (i.e. files, docflows).
    /// </summary>
    [Serializable]
    public abstract class EmailAttachment : WorkflowElement
    {
        /// <summary>
        /// One attachment element may produce several attachment infos, or none, for a given
        /// message context.
        /// </summary>
        internal abstract IEnumerable<IEmailAttachmentInfo> CreateAttachments(EmailMessageContext emailAttachmentContext);
    }
}
