namespace SelleZo.Sequence.Messaging
{
    using System;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Represents message used to mail user's task reminders.
    /// </summary>
    public class ReminderMessage : Message
    {
        /// <summary>
        /// Gets the specific type unique identifier.
        /// </summary>
        public override Guid CustomType
        {
            get
            {
                // This fixed id identifies reminder messages as a type, so changing it would break
                // matching of stored reminders.
                return new Guid("78EC444B-DA5E-4A3D-BDBF-179653C03BE4");
            }
        }

        /// <summary>
        /// Gets the format of the message.
        /// </summary>
        public override MessageFormat Format
        {
            get
            {
                // All settings here are fixed, and every setter throws NotSupportedException.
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
                // Recipients are worked out again on each evaluation, unlike delegation messages,
                // which compute them once.
                return false;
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
        /// Gets the send mode of the message.
        /// </summary>
        public override MessageSenderMode SenderMode
        {
            get
            {
                // Reminders are always sent in the system default sender mode.
                return MessageSenderMode.SystemDefault;
            }

            set
            {
                throw new NotSupportedException(
                    string.Format(
                        "Setting a value to SenderMode property of type {0} is not supported.",
                        this.GetType().FullName));
            }
        }   
     
        /// <summary>
        /// Gets the localization mode of the message.
        /// </summary>
        public override MessageLocalizationMode LocalizationMode
        {
            get
            {
                // Localized per recipient, so each user gets the reminder in their own language
                // setting.
                return MessageLocalizationMode.Recipient;
            }
            set
            {
                throw new NotSupportedException(
                    string.Format(
                        "Setting a value to LocalizationMode property of type {0} is not supported.", 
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
