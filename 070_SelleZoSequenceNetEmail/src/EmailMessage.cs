using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
namespace SelleZo.Sequence.Net.Email
{
    /// <summary>
    /// Provides an email message representation.
    /// </summary>
    [global::System.Serializable()]
    public sealed class EmailMessage : WorkflowElement
    {
        /// <summary>
        /// Subject of email message.
        /// </summary>
        [ExpressionValidation(IsRequired = true), Globalization.LocalizableMember()]
        public SqExpression Subject
        {
            // A null stored or localized value reads back as the empty-string expression, so
            // callers never get null here.
            get { return GetLocalized<SqExpression>("Subject") ?? SqExpression.EmptyString; }
            set { Set("Subject", value); }
        }

        /// <summary>
        /// Body of email message.
        /// </summary>
        [ExpressionValidation(IsRequired = true), Globalization.LocalizableMember()]
        public SqExpression Body
        {
            // Same rule as Subject: a missing body reads as the empty-string expression rather
            // than null.
            get { return GetLocalized<SqExpression>("Body") ?? SqExpression.EmptyString; }
            set { Set("Body", value); }
        }

        /// <summary>
        /// Represents email recipients.
        /// </summary>
        [Globalization.LocalizableMember()]
        public EmailAddressCollection To { get { return GetOrCreate<EmailAddressCollection>("To"); } }

        /// <summary>
        /// Represent email carbon copy recipients.
        /// </summary>
        [Globalization.LocalizableMember()]
        public EmailAddressCollection CC { get { return GetOrCreate<EmailAddressCollection>("CC"); } }

        /// <summary>
        /// Represent email blind carbon copy recipients.
        /// </summary>
        [Globalization.LocalizableMember()]
        public EmailAddressCollection Bcc { get { return GetOrCreate<EmailAddressCollection>("Bcc"); } }

        /// <summary>
        /// Sender of email message. Set by default to 'rt.CurrentUser.Email'
        /// </summary>
        [ExpressionValidation(IsRequired = true)]
        public SqExpression From
        {
            // When nothing is stored, the sender is the expression "rt.CurrentUser.Email",
            // evaluated later, not a fixed address.
            get { return Get<SqExpression>("From", SqExpression.Object("rt.CurrentUser.Email")); }
            set { Set<SqExpression>("From", value); }
        }

        /// <summary>
        /// Files attachments for email message.
        /// </summary>
        public EmailAttachmentCollection Attachments { get { return GetOrCreate<EmailAttachmentCollection>("Attachments"); } }
        /// <summary>
        /// Email custom headers.
        /// </summary>
        public EmailHeaderCollection Headers { get { return GetOrCreate<EmailHeaderCollection>("EmailHeaderCollection"); } }

        /// <summary>
        /// Gets or sets a value indicating whether the email body is html.
        /// </summary>
        public bool IsBodyHtml
        {
            // Bodies are treated as HTML unless this is explicitly turned off.
            get { return Get("IsBodyHtml", true); }
            set { Set("IsBodyHtml", value); }
        }

        /// <summary>
        /// Email message priority type.
        /// </summary>
        public EmailPriority Priority
        {
            get { return Get<EmailPriority>("Priority", EmailPriority.Normal); }
            set
            {
                // Going back to Normal drops any stored condition, so a stale HighCondition cannot
                // linger; other priorities keep the existing condition.
                if (value == EmailPriority.Normal)
                    PriorityCondition = null;
                Set("Priority", value);
            }
        }

        /// <summary>
        /// Email message priority conditions.
        /// </summary>
        public EmailPriorityCondition PriorityCondition
        {
            // Null means no conditional priority has been set.
            get { return Get<EmailPriorityCondition>("PriorityCondition", null); }
            set { Set("PriorityCondition", value); }
        }

        /// <summary>
        /// Email body template name.
        /// </summary>
        public string BodyTemplateName
        {
            // An empty name, the default, means no body template was chosen.
            get { return Get<string>("BodyTemplateName", string.Empty); }
            set { Set("BodyTemplateName", value); }
        }
        /// <summary>
        /// Gets a value indicating whether attachments are enable on the email message.
        /// </summary>
        public bool EnableAttachments => true;

        /// <summary>
        /// Gets or sets a value indicating whether emails will be send with an compressed zip attachment.
        /// </summary>
        public bool CompressAttachments
        {
            // Read without a default, so an unset value comes back as whatever Get returns for
            // bool when the key is missing.
            get { return Get<bool>("CompressAttachments"); }
            set { Set<bool>("CompressAttachments", value); }
        }

        /// <summary>
        /// Gets or sets the new compressed zip attachment name if compress attachments is enable.
        /// </summary>
        public string CompressedFileName
        {
            get { return Get<string>("CompressedFileName"); }
            set { Set<string>("CompressedFileName", value); }
        }

        #region Methods
        /// <summary>
        /// Creates an email instance based on the current state of workflow element.
        /// </summary>
        public EmailInstance CreateInstance(EmailMessageContext context)
        {
            // A new builder is made per call, so each instance reflects the element's state at
            // call time.
            var builder = new EmailInstanceBuilder(this);
            return builder.Build(context);
        }
        #endregion

        #region Design time settings
        /// <summary>
        /// Gets the design time settings for the current email message.
        /// </summary>
        public MessageDesigntimeSettings DesigntimeSettings { get { return GetOrCreate<MessageDesigntimeSettings>("DesigntimeSettings"); } }

        /// <summary>
        /// Email message elements for the workflow elements.
        /// </summary>
        [global::System.Serializable()]
        public sealed class MessageDesigntimeSettings : WorkflowElement
        {
            /// <summary>
            /// Indicates whether the allow inline preview when body is marked as html.
            /// </summary>
            public bool EnableHtmlPreview
            {
                // Inline preview is on unless turned off.
                get { return Get("EnableHtmlPreview", true); }
                set { Set("EnableHtmlPreview", value); }
            }
        }
        #endregion
    }


    /// <summary>
    /// Conditional priority
    /// </summary>
    [global::System.Serializable()]
    public class EmailPriorityCondition : WorkflowElement
    {
        /// <summary>
        /// Email priority High condition
        /// </summary>
        [ExpressionValidation(ExpectedType = typeof(bool))]
        public SqExpression HighCondition
        {
            // Expected to evaluate to bool; null means no condition is set.
            get { return Get<SqExpression>("HighCondition", null); }
            set { Set("HighCondition", value); }
        }
    }
}
