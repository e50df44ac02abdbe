/*
 * Holds one message attachment: its Guid id, optional message and activity instance ids, its
 * attachment group, file name, content type, declared length and raw bytes.
 */
using System;
using System.Web.Services;

namespace SelleZo.Sequence.Data
{
    sealed class MessageAttachmentInstanceMetadata
    {
        internal MessageAttachmentInstanceMetadata()
        { }

        internal Guid Id
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so an attachment may carry no message instance id; ActivityInstanceId is
        /// optional in the same way.
        /// </summary>
        internal long? MessageInstanceId
        {
            get;
            set;
        }

        internal long? ActivityInstanceId
        {
            get;
            set;
        }

        internal Guid AttachmentGroupId
        {
            get;
            set;
        }

        internal string FileName
        {
            get;
            set;
        }

        internal string ContentType
        {
            get;
            set;
        }

        internal int ContentLength
        {
            get;
            set;
        }

        internal byte[] Content
        {
            get;
            set;
        }
    }
}
