/*
 * Exposes a built email instance to expressions as a read-only view. The well-known type
 * attributes list the types its members return, and the collection attributes name the item label
 * used for headers and attachments. Missing lists or headers come back empty rather than null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Mime;

namespace SelleZo.Sequence.Net.Email
{
    using ComponentModel;
    using Expressions.Compilation;

    [WellKnownType(typeof(EmailPriority))]
    [WellKnownType(typeof(IReadOnlyCollection<string>))]
    [WellKnownType(typeof(IReadOnlyCollection<IEmailAttachmentInfo>))]
    [WellKnownType(typeof(IEmailAttachmentInfo))]
    [WellKnownType(typeof(ReadOnlyDictionary<string, string>))]
    [WellKnownType(typeof(KeyValuePair<string, string>))]
    public sealed class EmailInstanceView
    {
        private readonly EmailInstance instance;

        internal EmailInstanceView(EmailInstance instance)
        {
            this.instance = instance;
        }

        public string From { get { return instance.From; } }

        /// <summary>
        /// The stored number is cast to EmailPriority without a range check, so a value outside the
        /// enum's members passes through as is.
        /// </summary>
        public EmailPriority Priority { get { return (EmailPriority)instance.Priority; } }

        public string Subject { get { return instance.Subject; } }

        public string Body { get { return instance.Body; } }

        /// <summary>
        /// The list object is returned through a cast, not copied. EmailAddressViewList derives
        /// from List&lt;string&gt;, which implements IReadOnlyList, so the cast succeeds for it.
        /// </summary>
        public IReadOnlyList<string> To { get { return (IReadOnlyList<string>)instance.To ?? new string[0]; } }

        public IReadOnlyList<string> CC { get { return (IReadOnlyList<string>)instance.CC ?? new string[0]; } }

        public IReadOnlyList<string> Bcc { get { return (IReadOnlyList<string>)instance.Bcc ?? new string[0]; } }

        [ExpressionTreeCollection("Header")]
        public ReadOnlyDictionary<string, string> Headers
        {
            get
            {
                return new ReadOnlyDictionary<string, string>(instance.Headers ?? new Dictionary<string, string>());
            }
        }

        [ExpressionTreeCollection("Attachment")]
        public IReadOnlyList<IEmailAttachmentInfo> Attachments
        {
            get { return (IReadOnlyList<IEmailAttachmentInfo>)instance.Attachments ?? new IEmailAttachmentInfo[0]; }
        }
    }
}
