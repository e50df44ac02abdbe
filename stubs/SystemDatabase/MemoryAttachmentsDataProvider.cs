using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of form attachments, kept in memory for the life of the process: each
	/// attachment added (file name, content type and length, content, access mode, its activity and message instance)
	/// by its id, replaced when updated, read back as written (null for an unknown id), and deleted by its id. Listed by
	/// name (the class is internal, as the store contracts are): "SystemDatabase.MemoryAttachmentsDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemoryAttachmentsDataProvider : IAttachmentsDataProvider
	{
		static readonly Dictionary<Guid, AttachmentInfo> attachments = new Dictionary<Guid, AttachmentInfo>();

		public void Initialize(NameValueCollection config)
		{
		}

		static T Value<T>(object value) { return value == null || value is DBNull ? default(T) : (T)value; }

		static AttachmentInfo Row(AttachmentsTableParameters parameters)
		{
			return new AttachmentInfo
			{
				AttachmentId = (Guid)parameters.AttachmentId,
				ActivityInstanceId = Value<long?>(parameters.ActivityInstanceId),
				MessageInstanceId = Value<long?>(parameters.MessageInstanceId),
				FileName = Value<string>(parameters.FileName),
				ContentType = Value<string>(parameters.ContentType),
				ContentLength = Convert.ToInt32(parameters.ContentLength is DBNull ? 0 : parameters.ContentLength),
				Content = Value<byte[]>(parameters.Content),
				AccessMode = (AttachmentAccessMode)Convert.ToByte(parameters.AccessMode is DBNull ? 0 : parameters.AccessMode),
			};
		}

		static AttachmentInfo Copy(AttachmentInfo a)
		{
			return a == null ? null : new AttachmentInfo
			{
				AttachmentId = a.AttachmentId, ActivityInstanceId = a.ActivityInstanceId, MessageInstanceId = a.MessageInstanceId, FileName = a.FileName,
				ContentType = a.ContentType, ContentLength = a.ContentLength, Content = a.Content, AccessMode = a.AccessMode,
			};
		}

		public AttachmentInfo GetAttachment(Guid attachmentId)
		{
			lock (attachments)
			{
				AttachmentInfo attachment;
				return attachments.TryGetValue(attachmentId, out attachment) ? Copy(attachment) : null;
			}
		}

		public void AddAttachment(AttachmentsTableParameters parameters)
		{
			AttachmentInfo row = Row(parameters);
			lock (attachments) attachments.Add(row.AttachmentId, row);
		}

		public void UpdateAttachment(AttachmentsTableParameters parameters)
		{
			AttachmentInfo row = Row(parameters);
			lock (attachments) attachments[row.AttachmentId] = row;
		}

		public void DeleteAttachment(Guid attachmentId)
		{
			lock (attachments) attachments.Remove(attachmentId);
		}
	}
}
