/*
 * Exposes the received email to expressions as the Email member, which is also the default member
 * for expressions on this view. The WellKnownType attributes register the mail object model types
 * for expression compilation. A named designer from a separate design assembly edits the
 * expression tree.
 */
using System;
using System.ComponentModel;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Jobs.Listeners.Email.ObjectModel;
using System.Collections.Specialized;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities
{
    [Designer("SelleZo.Sequence.Jobs.Listeners.Email.Design.Expressions.EmailListenerActivityExpressionTreeDesigner, SelleZo.Sequence.Jobs.Listeners.Email.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ExpressionDefaultMember("Email")]
    public partial class EmailListenerActivityView : ActivityView
    {
        private MailMessage email;

        public EmailListenerActivityView(EmailListenerActivity activity)
            : base(activity)
        {
        }

        [WellKnownType(typeof(MailMessage))]
        [WellKnownType(typeof(MailAddressCollection))]
        [WellKnownType(typeof(MailAddress))]
        [WellKnownType(typeof(MailHeaderCollection))]
        [WellKnownType(typeof(MailHeader))]
        [WellKnownType(typeof(AttachmentCollection))]
        [WellKnownType(typeof(Attachment))]
        [WellKnownType(typeof(StringCollection))]
        public MailMessage Email
        {
            // EnsureEmail is called on every read, before the email field is returned.
            get
            {
                EnsureEmail();
                return email;
            }
        }
    }
}
