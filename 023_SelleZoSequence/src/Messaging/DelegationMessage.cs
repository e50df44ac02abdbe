namespace SelleZo.Sequence.Messaging
{
    using System;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// The system delegation message.
    /// </summary>
    [Serializable]
    public class DelegationMessage : Message
    {
        /// <summary>
        /// Gets the specific type unique identifier.
        /// </summary>
        public override Guid CustomType
        {
            get
            {
                // This fixed id identifies delegation messages as a type, so changing it would
                // break matching of messages stored with the old id.
                return new Guid("100215e0-ab4c-4d11-bb7c-0fc313248895");
            }
        }

        /// <summary>
        /// Gets the format of the message.
        /// </summary>
        public override MessageFormat Format
        {
            get
            {
                // Every setter on this message throws, so a delegation message always keeps these
                // fixed system settings.
                return MessageFormat.PlainText;
            }
            set
            {
                throw ThrowUtil.NotSupportedException();
            }
        }

        /// <summary>
        /// Gets the headers of the message.
        /// </summary>
        public override MessageHeaderCollection Headers
        {
            // Headers and attachments are null, not empty collections, so callers have to check
            // for null.
            get { return null; }
        }

        /// <summary>
        /// Gets a value indicating whether the attachments are enabled for the message.
        /// </summary>
        public override bool EnableAttachments
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the collection of attachments that belong to the message.
        /// </summary>
        public override MessageAttachmentCollection Attachments
        {
            get { return null; }
        }

        /// <summary>
        /// Gets a value indicating whether the message attachments should be compressed.
        /// </summary>
        public override bool CompressAttachments
        {
            get
            {
                return false;
            }
            set
            {
                throw ThrowUtil.NotSupportedException();
            }
        }

        /// <summary>
        /// Gets the file name of the compressed attachments.
        /// </summary>
        public override string CompressedFileName
        {
            get
            {
                return null;
            }
            set
            {
                throw ThrowUtil.NotSupportedException();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the trigger message recipients should be calculated only once.
        /// </summary>
        public override bool IsCalculatedOnce
        {
            get
            {
                // Recipients are worked out once only, unlike reminder messages.
                return true;
            }
            set
            {
                throw ThrowUtil.NotSupportedException();
            }
        }
        
        /// <summary>
        /// Gets the importance of the message.
        /// </summary>
        public override MessageImportance Importance
        {
            get
            {
                return MessageImportance.Normal;
            }
            set
            {
                throw ThrowUtil.NotSupportedException();
            }
        }

        /// <summary>
        /// Gets the condition under which the message is important.
        /// </summary>
        public override MessageImportantCondition ImportantCondition
        {
            get
            {
                return null;
            }
            set
            {
                throw ThrowUtil.NotSupportedException();
            }
        }

        /// <summary>
        /// Gets the source of the message.
        /// </summary>
        public override MessageSource Source
        {
            get
            {
                // Delegation messages always come from the system source.
                return MessageSource.System;
            }
            set
            {
                throw new NotSupportedException(
                    string.Format(
                        "Setting a value to Source property of type {0} is not supported.",
                        this.GetType().FullName));
            }
        }

        /// <summary>
        /// Gets the message template.
        /// </summary>
        public override string MessageTemplate
        {
            // Returns a fixed placeholder and cannot be replaced by a custom template.
            get { return MessageTemplateDefinition.DefaultMessageTemplateName; }
            set
            {
                throw new NotSupportedException(
                    "Setting a value to MessageTemplate property of type " + this.GetType().FullName + " is not supported.");
            }
        }
    }
}
